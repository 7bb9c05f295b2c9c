/*
 * Loads food items with their prep shelf-life data, category, active food item list and icon, and
 * shapes them for display. GetFoodItems and GetFoodItemsAsync build the same query text in one
 * static StringBuilder, which each call clears first. For each row, GetDescription picks a display
 * name, an image source and a default color are set, and getTimeDisplay makes a shelf-life string.
 * The list is then re-sorted by the display name. GetSearchResults filters the synchronous list by
 * substring, and GetSingleFoodItem reads one FoodItem row by id.
 */
using System;
using SQLite;
using SharedClasses;
using SharedClasses.DataSources;
using SharedClasses.Model;
using SharedClasses.Utilities;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Text;

namespace CalroLix.DataSources
{
    class FoodItemDataSource
    {
        /// <summary>
        /// Shared by both GetFoodItems methods and every caller; its contents are valid only from
        /// the Clear call until the query text is read within one call.
        /// </summary>
        private static StringBuilder query = new StringBuilder();

        public static List<FoodItemsDisplay> GetFoodItems(int categoryID, int selectedDescription)
        {
            query.Clear();
            query.Append("select a.FoodItemID,a.CategoryID,a.FoodItemListID,a.LabelTemplateId, c.Description as FoodItemListDesc, d.Description as CategoryDesc, a.PrimaryDescription,a.SecondaryDescription, b.ShelfLifeDays,b.ShelfLifeHours,b.ShelfLifeMinutes,b.EOD, b.ThawTime,b.ThawDays,b.ThawHours,b.ThawMinutes,b.NumShifts,d.Color,IconList.IconName,c.IsActive from FoodItem a inner join FoodItemPrep b on a.FoodItemID = b.FoodItemID Inner Join FoodItemList c on a.FoodItemListID = c.FoodItemListID and c.IsActive = 1 inner join Category d on a.CategoryID = d.CategoryID left  join iconlist on d.IconId = iconlist.IconId");

            // A category id of 0 or below adds no filter, so items of every category are returned.
            if (categoryID > 0)
            {
                query.Append(" where a.CategoryID =");
                query.Append(categoryID);
            }
            // This SQL order is replaced by the in-memory sort on Description further down.
            query.Append(" order by upper(a.PrimaryDescription)");

            var conn = new SQLiteConnection(DBConnections.DbPath);
            try
            {
                var result = conn.Query<FoodItemsDisplay>(query.ToString());
                if (result != null)
                {
                    foreach (var item in result)
                    {
                        GetDescription(item, selectedDescription);
                        item.ImgStr = item.IconName.SetImageSource();
                        item.Color = item.Color.SetHashForMissingHexacode();
                        item.TimeDisplay = getTimeDisplay(item);
                    }

                    // Sorting on Description matters when selectedDescription is 1, because
                    // secondary names can order differently from the primary ones. String OrderBy
                    // compares using the current culture.
                    var sortedResult = result.OrderBy(foodItem => foodItem.Description);
                    return sortedResult?.ToList();
                }
            }
            finally
            {
                conn.Close();
            }
            // Reached only when the query gives back no list.
            return null;
        }

        public static async Task<List<FoodItemsDisplay>> GetFoodItemsAsync(int categoryID, int selectedDescription)
        {
            query.Clear();
            query.Append("select a.FoodItemID,a.CategoryID,a.FoodItemListID,a.LabelTemplateId, c.Description as FoodItemListDesc, d.Description as CategoryDesc, a.PrimaryDescription,a.SecondaryDescription, b.ShelfLifeDays,b.ShelfLifeHours,b.ShelfLifeMinutes,b.EOD, b.ThawTime,b.ThawDays,b.ThawHours,b.ThawMinutes,b.NumShifts,d.Color,IconList.IconName,c.IsActive from FoodItem a inner join FoodItemPrep b on a.FoodItemID = b.FoodItemID Inner Join FoodItemList c on a.FoodItemListID = c.FoodItemListID and c.IsActive = 1 inner join Category d on a.CategoryID = d.CategoryID left  join iconlist on d.IconId = iconlist.IconId");

            if (categoryID > 0)
            {
                query.Append(" where a.CategoryID =");
                query.Append(categoryID);
            }
            query.Append(" order by upper(a.PrimaryDescription)");

            // Unlike the synchronous method, any exception here is caught and the method returns
            // null.
            try
            {
                var result = await DBManager.Instance.GetDataByQueryAsync<FoodItemsDisplay>(query.ToString());
                if (result != null)
                {
                    foreach (var item in result)
                    {
                        GetDescription(item, selectedDescription);
                        item.ImgStr = item.IconName.SetImageSource();
                        item.Color = item.Color.SetHashForMissingHexacode();
                        item.TimeDisplay = getTimeDisplay(item);
                    }

                    var sortedResult = result.OrderBy(foodItem => foodItem.Description);
                    return sortedResult?.ToList();
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        public static FoodItem GetSingleFoodItem(int foodItemId)
        {
            using (var conn = new SQLiteConnection(DBConnections.DbPath))
            {
                // Returns null when no row has that id.
                return conn.Table<FoodItem>().FirstOrDefault(fi => fi.FoodItemId == foodItemId);
            }
        }

        /// <summary>
        /// ShelfLifeDays 2.5, hours 0 and minutes 30 give '2.5 Days 30 Min ', with a trailing
        /// space. Eod is used only when none of the three is set, e.g. Eod 1 gives '1 EOD'.
        /// NumShifts is used only when the string is still blank, e.g. 3 gives '3 Shifts'. Zero and
        /// null both count as unset.
        /// </summary>
        private static string getTimeDisplay(FoodItemsDisplay item)
        {
            var displaytime = "";

            if (item.ShelfLifeDays != 0 && item.ShelfLifeDays != null)
                displaytime = displaytime + (string.Format(CultureInfo.CurrentCulture, "{0:0.##}", item.ShelfLifeDays) + " Days ");
            if (item.ShelfLifeHours != 0 && item.ShelfLifeHours != null)
                displaytime = displaytime + (string.Format(CultureInfo.CurrentCulture, "{0:0.##}", item.ShelfLifeHours) + " Hrs ");
            if (item.ShelfLifeMinutes != 0 && item.ShelfLifeMinutes != null)
                displaytime = displaytime + (string.Format(CultureInfo.CurrentCulture, "{0:0.##}", item.ShelfLifeMinutes) + " Min ");
            if (item.Eod != 0 && item.Eod != null && string.IsNullOrEmpty(displaytime))
                displaytime = item.Eod + " EOD";

            if (string.IsNullOrEmpty(displaytime.Trim()))
            {
                if (item.NumShifts != 0 && item.NumShifts != null) displaytime = item.NumShifts + " Shifts";
                else displaytime = "";
            }
            return displaytime;
        }

        /// <summary>
        /// A selectedDescription of 1 takes the secondary name when it is non-empty and otherwise
        /// falls back to the primary; any other value takes the primary. The result is upper-cased
        /// in the current culture and trimmed, and a null PrimaryDescription throws.
        /// </summary>
        private static void GetDescription(FoodItemsDisplay item, int selectedDescription)
        {
            //Use the description that is Active/toggled button
            if (selectedDescription == 1)
            {
                if (!string.IsNullOrEmpty(item.SecondaryDescription))
                {
                    item.Description = item.SecondaryDescription.ToUpper(CultureInfo.CurrentCulture).Trim();
                }
                else
                {
                    //show Primary desc if Secondar desc field is null
                    item.Description = item.PrimaryDescription.ToUpper(CultureInfo.CurrentCulture).Trim();
                }
            }
            else
            {
                item.Description = item.PrimaryDescription.ToUpper(CultureInfo.CurrentCulture).Trim();
            }
        }

        #region search
        /// <summary>
        /// Loads the items of every category synchronously and keeps those whose Description
        /// contains the text, ignoring case. Null text becomes empty, and empty text matches every
        /// item.
        /// </summary>
        public static IList<FoodItemsDisplay> GetSearchResults(string queryString, int secondaryDesc)
        {
            var query = (queryString ?? "").ToUpper(CultureInfo.InvariantCulture);
            return GetFoodItems(0, secondaryDesc).Where(u => u.Description.Contains(query, StringComparison.OrdinalIgnoreCase)).ToList();
        }
        #endregion
    }
}
