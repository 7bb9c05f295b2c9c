/*
 * Row type for the Category SQLite table: a numbered category with a description, a color string,
 * an IconId and plain DateTime timestamps.
 */
using System;
using SQLite;

namespace SharedClasses.Model
{
    [Table("Category")]
    public class Category
    {
        [PrimaryKey, AutoIncrement]
        public int RowId { get; set; }

        public int CategoryId { get; set; }

        public string Description { get; set; }

        public DateTime CreatedDate { get; set; }

        public DateTime ChangeDate { get; set; }

        /// <summary>
        /// Kept as text, and no format is checked here.
        /// </summary>
        public string Color { get; set; }

        public int IconId { get; set; }
    }
}
