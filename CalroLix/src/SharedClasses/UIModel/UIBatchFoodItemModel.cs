namespace SharedClasses.UIModel
{
    using Newtonsoft.Json;
    using System;
    using SharedClasses.Utilities;

    /// <summary>
    /// Defines the <see cref="UIBatchFoodItemModel" />.
    /// </summary>
    public class UIBatchFoodItemModel : UIBaseModel
    {
        /// <summary>
        /// Gets or sets the RowId.
        /// </summary>
        public int RowId { get; set; }

        /// <summary>
        /// Gets or sets the BatchItemID.
        /// </summary>
        public int BatchItemID { get; set; }//PK

        /// <summary>
        /// Gets or sets the BatchID.
        /// </summary>
        public int BatchID { get; set; }//Foreign key

        /// <summary>
        /// Gets or sets the FoodItemID.
        /// </summary>
        public int FoodItemID { get; set; } //Foreign key

        /// <summary>
        /// Quantity and QuantityStr share state. Setting QuantityStr also writes _quantity
        /// directly, without a Quantity change event.
        /// </summary>
        private int _quantity;
        /// <summary>
        /// Gets or sets the Quantity.
        /// </summary>
        public int Quantity { get { return _quantity; } set { SetProperty(ref _quantity, value); } }

        /// <summary>
        /// Gets or sets the QuantityStr.
        /// </summary>
        [JsonIgnore] public string QuantityStr
        {
            get { return _quantityStr; }
            // A null value passed here would reach NumberValidator unchanged.
            set
            {
                var num = value.NumberValidator();
                // An empty or blank result is stored as "0", so the text is never blank after a
                // set.
                _quantityStr = string.IsNullOrWhiteSpace(num) ? "0" : num;
                // If parsing fails, for example on overflow, _quantity becomes 0 while
                // _quantityStr keeps the text.
                int.TryParse(_quantityStr, out _quantity);
                OnPropertyChanged(nameof(QuantityStr));
            }
        }

        /// <summary>
        /// Gets or sets the ChangeDate.
        /// </summary>
        public DateTime ChangeDate { get; set; }


        private string _displayName;
        //join with FoodItem
        /// <summary>
        /// Gets or sets the DisplayName.
        /// </summary>
        public string DisplayName { get { return _displayName; } set { SetProperty(ref _displayName, value); } }

        /// <summary>
        /// Gets or sets the LabelTemplateId.
        /// </summary>
        public int LabelTemplateId { get; set; }

        /// <summary>
        /// Gets or sets the FoodItemListID.
        /// </summary>
        public int FoodItemListID { get; set; }

        /// <summary>
        /// Gets or sets the PrimaryDescription.
        /// </summary>
        public string PrimaryDescription { get; set; }

        /// <summary>
        /// Gets or sets the SecondaryDescription.
        /// </summary>
        public string SecondaryDescription { get; set; }

        /// <summary>
        /// Gets or sets the ImageBlobURL.
        /// </summary>
        public string ImageBlobURL { get; set; }

        /// <summary>
        /// Gets or sets the CategoryID.
        /// </summary>
        public int CategoryID { get; set; }

        /// <summary>
        /// Gets or sets the LocationID.
        /// </summary>
        public int? LocationID { get; set; }

        /// <summary>
        /// Gets or sets the Line2.
        /// </summary>
        public string Line2 { get; set; }

        /// <summary>
        /// Gets or sets the CountryOfOrigin.
        /// </summary>
        public string CountryOfOrigin { get; set; }

        /// <summary>
        /// Gets or sets the ManufacturerName.
        /// </summary>
        public string ManufacturerName { get; set; }

        /// <summary>
        /// Gets or sets the ManufacturerAddress.
        /// </summary>
        public string ManufacturerAddress { get; set; }

        /// <summary>
        /// Gets or sets the ManufacturerPhone.
        /// </summary>
        public string ManufacturerPhone { get; set; }

        /// <summary>
        /// Gets or sets the WebAddress.
        /// </summary>
        public string WebAddress { get; set; }

        /// <summary>
        /// Gets or sets the Certifications.
        /// </summary>
        public string Certifications { get; set; }

        /// <summary>
        /// Gets or sets the CreateDate.
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// Gets or sets the CopiedFromFoodItemId.
        /// </summary>
        public int? CopiedFromFoodItemId { get; set; }

        /// <summary>
        /// Gets or sets the LabelTypeId.
        /// </summary>
        public int LabelTypeId { get; set; }

        private string _color;

        /// <summary>
        /// Gets or sets the Color.
        /// </summary>
        public string Color { get { return _color; } set { SetProperty(ref _color, value); } }

        private string _imageSource;
        /// <summary>
        /// Description reads and writes this field despite its name.
        /// </summary>
        private string _categoryDesc;
        private string _iconName;
        private string _quantityStr;

        /// <summary>
        /// Gets or sets the ImageSource.
        /// </summary>
        [JsonIgnore] public string ImageSource { get { return _imageSource; } set { SetProperty(ref _imageSource, value); } }

        /// <summary>
        /// Gets or sets the Description.
        /// </summary>
        public string Description { get { return _categoryDesc; } set { SetProperty(ref this._categoryDesc, value); } }

        /// <summary>
        /// Gets or sets the IconName.
        /// </summary>
        public string IconName { get { return _iconName; } set { SetProperty(ref this._iconName, value); } }
    }
}
