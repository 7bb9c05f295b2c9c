/*
 * Produces category rows for pickers and lists, each counting its food items that belong to active
 * food item lists. GetCategories and GetReprintCategories query SQLite directly, then set a
 * default color and an image source on each row, and can narrow the result to one category id.
 * GetCategory and GetCategoriesAsync run the grouped query without that per-row setup.
 * CategoryList reduces GetCategories(0) to descriptions. Reprint categories are counted from
 * LabelHistory rows that have no Reprint value and whose expiry is still ahead of now.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;
using SharedClasses;
using SharedClasses.Model;
using SharedClasses.Utilities;
using System.Threading.Tasks;
using SharedClasses.DataSources;
using System;

namespace CalroLix.DataSources
{
    class CategoryDataSource
    {
        #region DropDown
        /// <summary>
        /// Returns null rather than an empty sequence when no category has active items, so callers
        /// must check for null. The returned sequence is evaluated lazily over the list from
        /// GetCategories.
        /// </summary>
        public IEnumerable<string> CategoryList()
        {
            IEnumerable<string> names = null;
            List<CategoryListDisplay> dropDownList = GetCategories(0);

            if (dropDownList.Count > 0)
            {
                names = dropDownList.Select(categoryListDisplay => categoryListDisplay.Description);
            }
            return names;
        }
        /*** Sort By ***/
        List<string> SortBy()
        {
            // Fixed labels for the sort choices offered with the category list.
            return new List<string>()
            {
                "Most Used", "A to Z"
            };
        }

        #endregion

        /// <summary>
        /// Runs the full grouped query and picks the requested id in memory. An id with no row
        /// yields null, and so does any exception, which is caught here.
        /// </summary>
        public static CategoryListDisplay GetCategory(int categoryID)
        {
            // The inner joins drop a category with no food item in an active list, so a returned
            // ItemCount is at least 1.
            var strQuery = "select  count(a.Description) as ItemCount, a.Description, a.CategoryID,a.Color " +
                "from Category a Inner Join FoodItem b on a.CategoryID = b.CategoryID Inner Join FoodItemList c on b.FoodItemListID = c.FoodItemListID and c.IsActive = 1 " +
                "group by a.CategoryID,a.Description,a.Color  order by upper(a.Description) ";
            try
            {
                using (var conn = new SQLiteConnection(DBConnections.DbPath))
                {
                    var result = (conn.Query<CategoryListDisplay>(strQuery));
                    return result.FirstOrDefault(c => c.CategoryId == categoryID);
                }
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        public List<CategoryListDisplay> GetCategories(int categoryID)
        {
            // Same grouping as GetCategory plus the icon name; the left join keeps categories that
            // have no icon.
            var strQuery = "select  count(a.Description) as ItemCount, a.Description, a.CategoryID,a.Color,IconList.IconName " +
                "from Category a Inner Join FoodItem b on a.CategoryID = b.CategoryID Inner Join FoodItemList c on b.FoodItemListID = c.FoodItemListID and c.IsActive = 1 " +
                "left  join iconlist on a.IconId = iconlist.IconId " +
                "group by a.CategoryID,a.Description,a.Color  order by upper(a.Description) ";

            var conn = new SQLiteConnection(DBConnections.DbPath);
            try
            {
                var result = conn.Query<CategoryListDisplay>(strQuery);
                if (result != null)
                {
                    foreach (var item in result)
                    {
                        item.Color = item.Color.SetHashForMissingHexacode();

                        item.ImgStr = item.IconName.SetImageSource();
                    }
                }
                // An id of 0 or less keeps every category; a positive id leaves at most one row,
                // or an empty list when that category has no active items.
                if (categoryID > 0)
                {
                    result = result?.Where(c => c.CategoryId == categoryID).ToList();
                }

                return result;
            }
            finally
            {
                // Both calls sit in finally, so the connection is released even when the query or
                // the per-row setup throws.
                conn.Close();
                conn.Dispose();
            }
        }


        /// <summary>
        /// Rows come back exactly as DBManager maps them: there is no color or image setup, and the
        /// categoryID argument plays no part.
        /// </summary>
        internal async Task<List<CategoryListDisplay>> GetCategoriesAsync(int categoryID)
        {
            var strQuery = "select  count(a.Description) as ItemCount, a.Description, a.CategoryID,a.Color,IconList.IconName " +
                "from Category a Inner Join FoodItem b on a.CategoryID = b.CategoryID Inner Join FoodItemList c on b.FoodItemListID = c.FoodItemListID and c.IsActive = 1 " +
                "left  join iconlist on a.IconId = iconlist.IconId " +
                "group by a.CategoryID,a.Description,a.Color  order by upper(a.Description) ";

            return await DBManager.Instance.GetDataByQueryAsync<CategoryListDisplay>(strQuery);
        }

        public List<CategoryListDisplay> GetReprintCategories(int categoryID)
        {
            // DateTime.Now.Ticks is written into the SQL, so ExpDate is compared as a tick count
            // and rows expiring at or before now are left out. ItemCount here is the number of
            // matching label history rows per category.
            var strQuery =
                " select  count(b.Description) as ItemCount, b.Description, a.CategoryID,b.Color,IconList.IconName " +
                " from LabelHistory a inner join Category b on a.CategoryID = b.CategoryID " +
                "Inner Join FoodItemList c on a.FoodItemListID = c.FoodItemListID and c.IsActive = 1 " +
                " left join iconlist on b.IconId = iconlist.IconId" +
                " where a.Reprint is null" +
                " and a.ExpDate >  " + DateTime.Now.Ticks +
                " group by b.CategoryID,b.Description,b.Color order by upper(b.Description) ";

            var conn = new SQLiteConnection(DBConnections.DbPath);
            try
            {
                var result = conn.Query<CategoryListDisplay>(strQuery);

                if (result != null)
                {
                    foreach (var item in result)
                    {
                        item.ImgStr = item.IconName.SetImageSource();
                        item.Color = item.Color.SetHashForMissingHexacode();
                    }
                }
                if (categoryID > 0)
                {
                    result = result?.Where(c => c.CategoryId == categoryID).ToList();
                }


                return result;
            }
            finally
            {
                conn.Close();
            }
        }
    }
}
