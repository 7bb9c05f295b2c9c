/*
 * Returns the FoodItemNutrition row for one FoodItemId, or null if there is none, opening a new
 * connection for each call.
 */
using System.Linq;
using SharedClasses.Model;
using SQLite;

namespace CalroLix.DataSources
{
    class FoodItemNutritionDataSource
    {
        public static FoodItemNutrition GetSingleFoodItemNutrition(int foodItemId)
        {
            using (SQLiteConnection db = new SQLiteConnection(DBConnections.DbPath))
            {
                return db.Table<FoodItemNutrition>().FirstOrDefault(fi => fi.FoodItemId == foodItemId);
            }
        }
    }
}
