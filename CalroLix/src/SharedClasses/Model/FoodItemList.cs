/*
 * Row type for the FoodItemList SQLite table: a described list with creation and change times and
 * a deleted flag.
 */
using System;
using Newtonsoft.Json;
using SQLite;

namespace SharedClasses.Model
{
    [Table("FoodItemList")]
    public class FoodItemList
    {
        [PrimaryKey, AutoIncrement]
        public int RowId { get; set; }

        public int FoodItemListId { get; set; }

        public string Description { get; set; }
   
        public DateTimeOffset CreatedDate { get; set; }

        public DateTimeOffset ChangeDate { get; set; }

        /// <summary>
        /// Stored in SQLite but left out of JSON, and it starts at 1.
        /// </summary>
        [JsonIgnore]
        public int IsActive { get; set; } = 1;

        public bool IsDeleted { get; set; }
    }
}
