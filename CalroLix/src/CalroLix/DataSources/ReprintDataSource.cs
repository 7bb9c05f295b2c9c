/*
 * Builds reprint screen data from LabelHistory rows that have not expired. ExpDate is compared
 * with DateTime.Now.Ticks, so the SQL treats it as a tick count. GetReprintCategories and
 * GetReprintItems run grouped queries limited to the food item lists from
 * FoodItemListDataSource.GetActiveFoodItemList. They then fill display fields on each row and
 * attach its label instances from GetReprintInstances. Each method opens its own connection,
 * closes it in finally and returns null on any exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CalroLix.Model;
using SharedClasses.DataSources;
using SharedClasses.Model;
using SharedClasses.Utilities;
using SQLite;

namespace CalroLix.DataSources
{
    public class ReprintDataSource
    {
        /// <summary>
        /// Unlike the other queries, this one keeps rows whose Reprint text equals "TRUE" in any
        /// letter case, along with an ExpDate after now.
        /// </summary>
        public List<LabelHistory> GetAllReprintItems(int foodItemId)
        {
            SQLiteConnection db = new SQLiteConnection(DBConnections.DbPath);
            try
            {
                return db.Table<LabelHistory>().Where(items => items.FoodItemId == foodItemId && items.Reprint.ToUpper() == "TRUE" && items.ExpDate > DateTime.Now).ToList();
            }
            catch (Exception)
            {

            }
            finally
            {
                db.Close();
            }
            return null;
        }
        /// <summary>
        /// fid and the current ticks are formatted into the SQL with the invariant culture, so
        /// numbers carry no group separators. The inner join on Category drops label rows that have
        /// no matching category. Rows come newest first.
        /// </summary>
        public static List<InstanceListDisplay> GetReprintInstances(int fid)
        {

            SQLiteConnection db = new SQLiteConnection(DBConnections.DbPath);
            try
            {
                string cmdStr = string.Format(CultureInfo.InvariantCulture,
                    @"select  a.RowId, a.TimeStamp,b.Color from LabelHistory a 
                        inner join Category b on a.CategoryId = b.CategoryId 
                        where a.FoodItemID = {0} and a.Reprint is null and a.ExpDate > {1}
                        order by a.TimeStamp desc", fid, DateTime.Now.Ticks);

                var getInstances = db.Query<InstanceListDisplay>(cmdStr).ToList();
                foreach (var item in getInstances)
                {
                    // With an en-US culture, a TimeStamp at 14:07 on March 5 gives "March 5" and
                    // "2:07 PM".
                    item.InstanceDate = item.TimeStamp.ToString("MMMM d", CultureInfo.CurrentCulture);
                    item.InstanceTime = item.TimeStamp.ToString("h:mm tt", CultureInfo.CurrentCulture);
                    item.Color = item.Color.SetHashForMissingHexacode();
                }
                return getInstances;

            }
            catch (Exception)
            {
            }
            finally
            {
                db.Close();
            }
            return null;
        }
        public static List<ReprintListDisplay> GetReprintCategories()
        {
            SQLiteConnection db = new SQLiteConnection(DBConnections.DbPath);
            try
            {
                // The returned string is placed inside IN(...) as is, so it must be a
                // comma-separated list of ids.
                string getfoodItemList = FoodItemListDataSource.GetActiveFoodItemList();

                // Counts unexpired, unreprinted labels per category, with the category's and its
                // food item list's descriptions.
                string cmdStr = string.Format(CultureInfo.InvariantCulture,
                    @"select count(a.CategoryID) as ItemCount, c.description as FoodItemListDesc, 
                        b.description as CategoryDescription,a.CategoryId, b.Color 
                        from 
                        (select  CategoryID,FoodItemID  from LabelHistory 
                        where Reprint is null and ExpDate > {0} ) as a
                        inner join Category b on a.CategoryID = b.CategoryID
                        and b.FoodItemListID in({1})
                        inner join FoodItemList c on b.FoodItemListID = c.FoodItemListID 
                        group by   a.CategoryID ", DateTime.Now.Ticks, getfoodItemList);

                List<ReprintListDisplay> result = db.Query<ReprintListDisplay>(cmdStr).ToList();

                foreach (ReprintListDisplay item in result)
                {
                    // A count of 1 gives "Instance", and 2 or more gives "Instances".
                    item.ItemCountText = item.ItemCount > 1 ? "Instances" : "Instance";
                    // A category described as "Fruit" gives
                    // "CalroLix.Images.CategoryIcons.Fruit.svg".
                    item.ImgStr = string.Format(CultureInfo.InvariantCulture,
                        "CalroLix.Images.CategoryIcons.{0}.svg",
                        item.CategoryDescription);

                    item.InstanceInfo = GetReprintInstances(item.FoodItemId);
                }

                return result;
            }
            catch (Exception)
            {
            }
            finally
            {
                db.Close();
            }
            return null;
        }
        /// <summary>
        /// Returns one row per food item, where RowId is the highest, and so latest inserted, label
        /// row id. A cid of 0 keeps every category; any other value filters by CategoryId.
        /// sortOrder picks which description is shown.
        /// </summary>
        public static List<ReprintListDisplay> GetReprintItems(int cid, int sortOrder)
        {
            SQLiteConnection db = new SQLiteConnection(DBConnections.DbPath);
            try
            {
                string getfoodItemList = FoodItemListDataSource.GetActiveFoodItemList();

                string cmdStr = string.Format(CultureInfo.InvariantCulture,
                    @"select max(a.RowId) as RowId, Count(a.FoodItemID) as ItemCount,  b.CategoryID, a.FoodItemID, 
                    a.PrimaryDescription,d.SecondaryDescription, b.Description as CategoryDescription, b.Color,IconList.IconName
                    from LabelHistory a
                    inner join Category b on a.CategoryID = b.CategoryID
                    and a.FoodItemListID in ({0})
                    inner join FoodItemList c on a.FoodItemListID = c.FoodItemListID
                    inner join FoodItem d on a.FoodItemId = d.FoodItemId
                    left  join iconlist on b.IconId = iconlist.IconId
                    where Reprint is null and  ExpDate > {1}  
                    group by  a.FoodItemID  
                    order by a.PrimaryDescription ", getfoodItemList, DateTime.Now.Ticks);

                List<ReprintListDisplay> getReprintItems;

                // The category filter runs in memory after the full grouped query.
                if (cid != 0)
                    getReprintItems = db.Query<ReprintListDisplay>(cmdStr).Where(l => l.CategoryId == cid).ToList();
                else
                    getReprintItems = db.Query<ReprintListDisplay>(cmdStr).ToList();

                foreach (var reprintItem in getReprintItems)
                {
                    reprintItem.ItemCountText = reprintItem.ItemCount > 1 ? "Instances" : "Instance";

                    // The left join leaves IconName null for categories without an icon, and that
                    // null is passed to SetImageSource as is.
                    reprintItem.ImgStr=reprintItem.IconName.SetImageSource();
                    reprintItem.Color = reprintItem.Color.SetHashForMissingHexacode();
                    GetDescription(reprintItem, sortOrder);
                    reprintItem.InstanceInfo = GetReprintInstances(reprintItem.FoodItemId);
                } 

               
                return getReprintItems;
            }
            catch (Exception)
            {

            }
            finally
            {
                db.Close();
            }
            return null;
        }

        /// <summary>
        /// Overwrites PrimaryDescription with SecondaryDescription only when the Secondary option
        /// is chosen and a secondary text exists. Otherwise the item is left unchanged.
        /// </summary>
        static void GetDescription(ReprintListDisplay item, int selectedDescription)
        {
            if (selectedDescription == (int)Enums.DescriptionSelected.Secondary && !String.IsNullOrEmpty(item.SecondaryDescription))
            {
                item.PrimaryDescription = item.SecondaryDescription;
            }
        }
    }
}
