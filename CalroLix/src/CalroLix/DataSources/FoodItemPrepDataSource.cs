/*
 * Returns the first FoodItemPrep row with the given FoodItemId, or null, through a connection
 * opened and disposed per call.
 */
using System.Linq;
using SharedClasses.Model;
using SQLite;

namespace CalroLix.DataSources
{
    class FoodItemPrepDataSource
    {
        public static FoodItemPrep GetSingleFoodItemPrep(int foodItemId)
        {
            using (SQLiteConnection db = new SQLiteConnection(DBConnections.DbPath))
            {
                return db.Table<FoodItemPrep>().FirstOrDefault(fi => fi.FoodItemId == foodItemId);
            }
        }
    }
}
