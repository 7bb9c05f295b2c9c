/*
 * Row type for the IconList SQLite table, mapping an IconId and an icon type to an icon name and
 * path.
 */
using SQLite;

namespace SharedClasses.Model

{
    [Table("IconList")]
    public class IconListItem
    {
        [PrimaryKey, AutoIncrement]

        public int RowId { get; set; }

        public int IconId { get; set; }

        public string IconType { get; set; } // category , user

        public string IconName { get; set; }

        public string IconPath { get; set; }
    }
}
