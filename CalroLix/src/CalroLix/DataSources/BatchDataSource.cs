/*
 * Reads batch rows from the shared database through the DBManager singleton. Each Batch's
 * Description becomes BatchName and BatchId becomes BatchID on UIBatch. A blocking form and an
 * awaitable form run the same query.
 */
using SharedClasses;
using SharedClasses.DataSources;
using SharedClasses.UIModel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CalroLix.DataSources
{
    public class BatchDataSource
    {
        private readonly DBManager dBManager;

        public BatchDataSource()
        {
            dBManager = DBManager.Instance;
        }


        internal List<UIBatch> GetBatches()
        {
            // The aliases make the result column names match the UIBatch properties that get
            // filled.
            var strQuery = "Select b.Description as BatchName, b.BatchId as BatchID from Batch b";
            return dBManager.GetDataByQuery<UIBatch>(strQuery);
        }

        internal async Task<List<UIBatch>> GetBatchesAsync()
        {
            var strQuery = "Select b.Description as BatchName, b.BatchId as BatchID from Batch b";
            return await dBManager.GetDataByQueryAsync<UIBatch>(strQuery);
        }
    }
}
