/*
 * Row type for the Batch SQLite table, where RowId is the local auto-increment key and BatchId is
 * a separate number.
 */
using System;
using System.ComponentModel;
using SQLite;

namespace SharedClasses.Model
{
    [Table("Batch")]
    public class Batch
    {
        /// <summary>
        /// SQLite fills this in on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int RowId { get; set; }
        
        public int BatchId { get; set; }
        public int FoodItemListId { get; set; }
        public string Description { get; set; }
        public DateTimeOffset ChangeDate { get; set; }

        public bool IsDeleted { get; set; }
        public DateTimeOffset CreatedDate { get; set; }

    }
}
