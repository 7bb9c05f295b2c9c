/*
 * Bundles one printed label in memory: its printer setup, build data, template, ZPL text, food
 * item model, and the rendered SKBitmap with a string form. It has no table mapping.
 */
using SharedClasses.UIModel;
using SharedClasses.ViewModel;
using SkiaSharp;

namespace SharedClasses.Model
{
    public class LogLabel
    {
        public PrinterSetup PrinterSetup { get; set; }

        public BuildLabel BuildLabel { get; set; }

        public int LabelTemplateId { get; set; }

        public string ZPLData { get; set; }

        public UIBatchFoodItemModel FoodItemModel { get; set; }

        public SKBitmap LabelBitmap { get; set; }

        public string LabelBitmapString { get; set; }

        public string LabelTemplateDescription { get; set; }

        public string FoodItemDescription { get; set; }

        public int LabelTypeId { get; set; }
    }
}
