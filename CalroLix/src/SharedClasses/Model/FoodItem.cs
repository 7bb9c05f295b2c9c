/*
 * Row type for the FoodItem SQLite table, holding one food item's descriptions, image URL, list,
 * template and category numbers, and manufacturer details as text.
 */
using System;
using SQLite;

namespace SharedClasses.Model
{
    [Table("FoodItem")]
    public class FoodItem
    {
        [PrimaryKey, AutoIncrement]
        public int RowId { get; set; }

        
        public int FoodItemId { get; set; }

        /// <summary>
        /// FoodItemListId, LabelTemplateId and CategoryId are plain ints, and nothing in this class
        /// ties them to other rows.
        /// </summary>
        public int FoodItemListId { get; set; }

        public int LabelTemplateId { get; set; }
        public string PrimaryDescription { get; set; }
       
        public string SecondaryDescription { get; set; }

        public string ImageBlobUrl { get; set; }

        public string OtherFoodItemAttribute1 { get; set; }
        public int CategoryId { get; set; }
        public string Line2 { get; set; }

        public string CountryOfOrigin { get; set; }
        public string ManufacturerName { get; set; }
        public string ManufacturerAddress { get; set; }
        public string ManufacturerPhone { get; set; }
        public string WebAddress { get; set; }
        public string Certifications { get; set; }
        public DateTimeOffset ChangeDate { get; set; }
        /// <summary>
        /// An int here, unlike the bool IsDeleted on Batch and FoodItemList, so it is stored and
        /// read as a number.
        /// </summary>
        public int IsDeleted { get; set; }

        
    }
}
