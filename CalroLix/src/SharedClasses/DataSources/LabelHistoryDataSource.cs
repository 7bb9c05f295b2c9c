/*
 * Stores and queries printed-label history rows. It inserts them, stamps upload dates after a
 * sync, fetches rows not yet uploaded in batches of up to 500, and purges old or expired rows.
 * Synchronous methods open their own SQLiteConnection outside DBManager's lock, while the async
 * ones go through the DBManager singleton and its semaphores.
 */
using CalroLix.DataSources;
using SharedClasses.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SharedClasses.DataSources
{
    public class LabelHistoryDataSource
    {
        public static void InsertLabelHistory(LabelHistory lh)
        {
            try
            {
                using var connection = new SQLite.SQLiteConnection(DBConnections.DbPath);
                connection.Insert(lh);
            }
            catch (Exception)
            { }
        }

        public static async Task InsertLabelHistoryAsync(LabelHistory lh)
        {
            try
            {
                _ = await DBManager.Instance.SaveAsync(lh);
            }
            catch (Exception)
            { }
        }

        public static void UpdateLabelHistoryUploadDate(List<LabelHistory> rows2Update)
        {
            try
            {
                using var connection = new SQLite.SQLiteConnection(DBConnections.DbPath);
                _ = connection.Table<LabelHistory>();
                // Year 1 picks rows whose UploadDate is still DateTime.MinValue, so rows already
                // stamped keep their original upload time; a null list throws inside the try and
                // is ignored.
                List<LabelHistory> rowsToUpdate = rows2Update.Where(item => item.UploadDate.Year == 1).ToList();
                if (rowsToUpdate.Any())
                {
                    foreach (LabelHistory item in rowsToUpdate)
                    {
                        //event uploadDate minYear = 1
                        item.UploadDate = DateTime.Now;
                    }

                    // UpdateAll writes each changed row back by its primary key in one call.
                    _ = connection.UpdateAll(rowsToUpdate);
                }
            }
            catch (Exception)
            { }
        }

        public static LabelHistory GetLabelHistory(int rowID)
        {
            LabelHistory labelHistory = null;
            using var connection = new SQLite.SQLiteConnection(DBConnections.DbPath);
            // No try block here, so connection or query errors propagate; an unknown RowId yields
            // null.
            labelHistory = connection.Table<LabelHistory>().FirstOrDefault(lh => lh.RowId == rowID);

            return labelHistory;
        }

        public static async Task<LabelHistory> GetLabelHistoryAsync(int rowID)
        {
            List<LabelHistory> labelHistory = await DBManager.Instance.GetDataByQueryAsync<LabelHistory>($"select * from LabelHistory where RowId ={rowID}");

            return labelHistory?.FirstOrDefault();
        }

        public static List<LabelHistory> GetLabelHistoryList()
        {
            using var connection = new SQLite.SQLiteConnection(DBConnections.DbPath);
            return connection.Table<LabelHistory>().ToList();
        }

        public static async Task<List<LabelHistory>> AnyLabelHistoryToUpload()
        {
            List<LabelHistory> labelHistory = null;
            try
            {
                //get labels that have UploadDate = DateTime.minvalue 
                labelHistory = await DBManager.Instance.GetDataByQueryAsync<LabelHistory>("select * from LabelHistory where UploadDate = 0 limit 500");
            }
            catch (Exception)
            { }

            // An empty list means nothing is waiting; null comes only from an exception escaping
            // DBManager, which itself turns SQLiteException into an empty list.
            return labelHistory;
        }

        public static async Task<int> LabelHistoryDelete()
        {
            try
            {
                DateTimeOffset d = DateTimeOffset.Now;
                d = d.AddDays(-30);
                // The 30-day cutoff is in Unix seconds for PrintDateTimeStamp, while ExpDate is
                // compared against the current time in .NET ticks.
                long printedBeforeDateStamp = d.ToUnixTimeSeconds();
                long dt = DateTime.Now.Ticks;
                // SQL binds AND before OR, so a row is deleted when it was uploaded and printed
                // over 30 days ago, or when its ExpDate has passed, uploaded or not.
                string query = $"Delete from LabelHistory where UploadDate != 0 and PrintDateTimeStamp  < {printedBeforeDateStamp} or ExpDate < {dt}";
                return await DBManager.Instance.ExecuteAsync(query);
            }
            catch (Exception)
            { }

            // 0 comes only from an exception outside ExecuteAsync; a SQLite failure returns -999
            // from there instead.
            return 0;
        }
    }
}
