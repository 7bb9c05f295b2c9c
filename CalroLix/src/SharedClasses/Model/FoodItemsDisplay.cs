/*
 * Holds a food item for display, with fields named after its category, list, prep timing, label
 * template and icon. The timing fields are nullable so they can be absent instead of 0. It has no
 * SQLite attributes.
 */
using SharedClasses.UIModel;

namespace SharedClasses.Model
{
    public class FoodItemsDisplay : UIBaseModel
    {
        private string _description;

        public int FoodItemId { get; set; }
        public string PrimaryDescription { get; set; }
        public string SecondaryDescription { get; set; }
        public int CategoryId { get; set; }
        public double? ShelfLifeDays { get; set; }
        public double? ShelfLifeHours { get; set; }
        public double? ShelfLifeMinutes { get; set; }
        public int? Eod { get; set; }
        /// <summary>
        /// ThawDays is double? here but int in FoodItemPrep, so copying between them needs a
        /// conversion.
        /// </summary>
        public double? ThawDays { get; set; }
        public double? ThawHours { get; set; }
        public double? ThawMinutes { get; set; }
        public double? ThawTime { get; set; }
        public string Color { get; set; }
        public int FoodItemListId { get; set; }
        public string FoodItemListDesc { get; set; }
        public string CategoryDesc { get; set; }
        public int? NumShifts { get; set; }
        public string TimeDisplay { get; set; }

        public string Description
        {
            get => _description;
            // Only Description goes through UIBaseModel.SetProperty. Every other property here is
            // a plain auto-property, so setting it raises nothing from this class.
            set => SetProperty(ref _description, value);
        }

        public string ImgStr { get; set; }
        public bool IsReprint { get; set; }

        public bool IsActive { get; set; }
        public string IconName { get; set; }
        public int LabelTemplateId { get; set; }
        public int LabelTypeId { get; set; }
        public bool IsBatchPrint { get; set; }
    }
}
