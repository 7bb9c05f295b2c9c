/*
 * Reads and updates FoodItemList rows, whose IsActive flag decides which food items and categories
 * the other data sources show. Each method opens its own SQLite connection.
 */
using System;
using SQLite;
using SharedClasses;
using SharedClasses.Model;
using System.Collections.Generic;
using System.Linq;

namespace CalroLix.DataSources
{
    internal class FoodItemListDataSource
    {

        /// <summary>
        /// Marks only the first row the table returns as active and leaves the other rows as they
        /// are. Returns the row count from Update, 1 when the row is written, or 0 when the table
        /// is empty.
        /// </summary>
        public static long SetFoodItemListActive()
        {
            int activateFlag = 0;
            using (var conn = new SQLiteConnection(DBConnections.DbPath))
            {
                var foodItemlist = conn.Table<FoodItemList>().FirstOrDefault();
                if (foodItemlist != null)
                {
                    foodItemlist.IsActive = 1;
                    activateFlag = conn.Update(foodItemlist);

                }
            }
            return activateFlag;

        }

        public static List<FoodItemList> GetFoodItemList()
        {
            using (var conn = new SQLiteConnection(DBConnections.DbPath))
            {
                try
                {
                    // Any read failure is caught and the method returns null.
                    return conn.Table<FoodItemList>().ToList();
                }
                catch (Exception)
                {
                }

            }
            return null;
        }

        public static string GetActiveFoodItemList()
        {
            using (var conn = new SQLiteConnection(DBConnections.DbPath))
            {
                try
                {
                    // Ids of the active lists joined by commas, e.g. lists 2 and 5 give '2,5'.
                    // With no active list the result is an empty string; a read failure gives
                    // null.
                    var items = conn.Table<FoodItemList>().Where(fil => fil.IsActive == 1).Select(f => f.FoodItemListId).ToArray();
                    return string.Join(",", items);
                }
                catch (Exception)
                {
                }

            }
            return null;
        }



        public static void UpdateFoodItemList(FoodItemList pfil)
        {
            using (var conn = new SQLiteConnection(DBConnections.DbPath))
            {
                // This builds a query object that is not null even when no row matches, so the
                // Update call that follows runs regardless.
                var fi = conn.Table<FoodItemList>().Where(fil => fil.FoodItemListId == pfil.FoodItemListId);

                if (fi != null)
                {
                    try
                    {
                        // Update matches pfil's row by primary key; an exception from it is caught
                        // and ignored.
                        conn.Update(pfil);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
