/*
 * Row types that sqlite-net fills from ReprintDataSource queries by matching columns to property
 * names. ReprintListDisplay holds one category or food item with its count, descriptions, icon and
 * label instances. InstanceListDisplay holds one printed label with its color and formatted date
 * and time. Properties with no matching column, such as ItemCountText, ImgStr, InstanceInfo,
 * InstanceDate and InstanceTime, are set in code after the query.
 */
using System;
using System.Collections.Generic;

namespace CalroLix.Model
{
    public class ReprintListDisplay
    {
        public int ItemCount { get; set; }
        public string ItemCountText { get; set; }

        public string FoodItemListDesc { get; set; }

        public int FoodItemId { get; set; }
        public string CategoryDescription { get; set; }

        public string PrimaryDescription { get; set; }

        public string SecondaryDescription { get; set; }

        public int CategoryId { get; set; }

        public string Color { get; set; }

        public string ImgStr { get; set; }

        public int Qty { get; set; }

        public DateTime TimeStamp { get; set; }

        public List<InstanceListDisplay> InstanceInfo { get; set; }

        public int RowId { get; set; }

        public string IconName { get; set; }


    }

    public class InstanceListDisplay
    {
        public DateTime TimeStamp { get; set; }


        public string InstanceDate { get; set; }

        public string InstanceTime { get; set; }

        public string Color { get; set; }

        public int RowId { get; set; }
    }
}
