/*
 * Loads the items of one batch from the shared database through DBManager, joining each BatchItem
 * to its FoodItem. The UI-model queries also join the food item's Category and the category's
 * optional icon. Each query is built by placing the integer batch id straight into the SQL text,
 * then handed to the blocking or async DBManager query. The blocking and async food-item queries
 * differ: only the async one selects named columns, keeps items of active food item lists and
 * sorts its rows.
 */
using SharedClasses;
using SharedClasses.DataSources;
using SharedClasses.UIModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace CalroLix.DataSources
{
    public class BatchItemDataSource
    {
        private readonly DBManager dBManager;

        public BatchItemDataSource()
        {
            dBManager = DBManager.Instance;
        }

        internal List<BatchItem> GetBatchItemByBatchID(int BatchID)
        {
            // Formatting with the invariant culture makes the id's text the same whatever the
            // device's culture settings.
            var strQuery = string.Format(CultureInfo.InvariantCulture, "Select * from BatchItem join FoodItem on BatchItem.FoodItemID = FoodItem.FoodItemID where BatchID={0}", BatchID);
            return dBManager.GetDataByQuery<BatchItem>(strQuery);
        }

        internal List<UIBatchFoodItemModel> GetBatchFoodItemByBatchID(int batchID)
        {
            const string sqlQuery = @"select * " +
                                    "from  BatchItem " +
                                    "join FoodItem on  BatchItem.FoodItemID = FoodItem.FoodItemID " +
                                    "join Category on FoodItem.CategoryID = Category.CategoryID " +
                                    "left join iconlist on Category.IconId = iconlist.IconId " +
                                    "where BatchItem.BatchID =";

            // The id is appended after the trailing '=' of the constant, so batch 7 gives '...
            // where BatchItem.BatchID =7'.
            var strQuery = sqlQuery + batchID;
            return dBManager.GetDataByQuery<UIBatchFoodItemModel>(strQuery);
        }

        internal async Task<List<BatchItem>> GetBatchItemByBatchIDAsync(int BatchID)
        {
            var strQuery = string.Format(CultureInfo.InvariantCulture, "Select * from BatchItem join FoodItem on BatchItem.FoodItemID = FoodItem.FoodItemID where BatchID={0}", BatchID);
            return await dBManager.GetDataByQueryAsync<BatchItem>(strQuery);
        }

        internal async Task<List<UIBatchFoodItemModel>> GetBatchFoodItemByBatchIDAsync(int batchID)
        {
            // The left joins keep items whose category has no icon or whose food item has no label
            // template, leaving IconName or LabelTypeId empty. The inner join to FoodItemList,
            // with e.IsActive = 1, drops items of inactive lists.
            const string sqlQuery = @"select " +
                "b.*, c.*, a.BatchId, a.BatchItemId, a.Quantity, d.IconName, e.FoodItemListId, lt.LabelTypeId " +
                                    "from BatchItem a " +
                                    "join FoodItem b on a.FoodItemID = b.FoodItemID " +
                                    "join Category c on b.CategoryID = c.CategoryID " +
                                    "left join iconlist d on c.IconId = d.IconId " +
                                    "join FoodItemList e on b.FoodItemListId = e.FoodItemListId  " +
                                    "left join LabelTemplate lt on b.LabelTemplateId = lt.LabelTemplateId " +
                                    "where e.IsActive = 1 and a.BatchID=";

            // For batch 7 the text ends 'a.BatchID=7 Order by  c.Description,
            // b.PrimaryDescription', which groups rows by category name and then by item name.
            var strQuery = sqlQuery + batchID + " Order by  c.Description, b.PrimaryDescription";
            return await dBManager.GetDataByQueryAsync<UIBatchFoodItemModel>(strQuery);
        }
    }
}
