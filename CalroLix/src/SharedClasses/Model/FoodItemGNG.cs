/*
 * Row type for the FoodItemGNG SQLite table, holding retail label text for one food item, which it
 * names by FoodItemId.
 */
using SharedClasses.Model;
using SQLite;

namespace SharedClasses.Model
{
    [Table("FoodItemGNG")]
    public class FoodItemGNG
    {
        [PrimaryKey, AutoIncrement]
        public int RowId { get; set; }

        
        public int GNGID { get; set; }
       
        public int FoodItemId { get; set; }

        public string RetailProductName { get; set; }
        public string RetailProductDescription { get; set; }
        /// <summary>
        /// Price, best-before date, UPC and net weight are all plain strings, so nothing here
        /// parses them or checks their range.
        /// </summary>
        public string RetailPrice { get; set; }
        public string BestBeforeDate { get; set; }
        public string UpcCode { get; set; }
        public string NetWeight { get; set; }
        public string Ingredients { get; set; }

        public string AllergenWarnings { get; set; }

        public string GeneralWarnings { get; set; }
    }
}
