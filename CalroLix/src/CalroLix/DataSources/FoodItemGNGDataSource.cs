/*
 * Fetches the FoodItemGNG row whose FoodItemId matches, through a connection opened and disposed
 * per call, and yields null when none matches.
 */
using System.Linq;
using SharedClasses.Model;
using SQLite;

namespace CalroLix.DataSources
{
    class FoodItemGNGDataSource
    {
        public static FoodItemGNG GetSingleFoodItemGNG(int foodItemId)
        {
            using (SQLiteConnection db = new SQLiteConnection(DBConnections.DbPath))
            {
                return db.Table<FoodItemGNG>().FirstOrDefault(fi => fi.FoodItemId == foodItemId);
            }
        }
    }
}
