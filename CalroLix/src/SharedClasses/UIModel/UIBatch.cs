namespace SharedClasses.UIModel
{
    using System.Collections.Generic;

    /// <summary>
    /// Defines the <see cref="UIBatch" />.
    /// </summary>
    public class UIBatch : UIBaseModel
    {
        /// <summary>
        /// Gets or sets the BatchName.
        /// </summary>
        public string BatchName { get; set; }

        /// <summary>
        /// Gets or sets the BatchID.
        /// </summary>
        public int BatchID { get; set; }

        /// <summary>
        /// FoodItemCount and LabelCount raise change events; the name, id and item list do not.
        /// </summary>
        private int _foodItemCount;

        /// <summary>
        /// Gets or sets the FoodItemCount.
        /// </summary>
        public int FoodItemCount { get { return _foodItemCount; } set { SetProperty(ref _foodItemCount, value); } }

        private int _labelCount;

        /// <summary>
        /// Gets or sets the LabelCount.
        /// </summary>
        public int LabelCount { get { return _labelCount; } set { SetProperty(ref _labelCount, value); } }

        /// <summary>
        /// Gets or sets the BatchFoodItems.
        /// </summary>
        public List<UIBatchFoodItemModel> BatchFoodItems { get; set; }
    }
}
