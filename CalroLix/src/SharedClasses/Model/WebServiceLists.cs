/*
 * Collects downloaded data per table, using the same model types as RestResult but with different
 * property names, such as Categories instead of CategoryList. It also carries the HTTP status of
 * the batches call and a token flag. Because the names differ, moving data between the two classes
 * takes a property-by-property copy.
 */
using System.Collections.Generic;

namespace SharedClasses.Model
{
    public class WebServiceLists
    { 
        public List<Category> Categories { get; set; }

        public List<FoodItemList> FoodItemLists { get; set; }

        public List<FoodItem> FoodItems { get; set; }

        public List<Batch> Batches { get; set; }

        public List<BatchItem> BatchItems { get; set; }

        public List<LabelElement> LabelElements { get; set; }

        public List<LabelTemplate> LabelTemplates { get; set; }

        public List<LabelType> LabelTypes { get; set; }

        public List<FoodItemGNG> FoodItemGngs { get; set; }

        public List<FoodItemPrep> FoodItemPreps { get; set; }

        public List<FoodItemNutrition> FoodItemNutritions { get; set; }

        /// <summary>
        /// AccountLocations holds a single AccountLocation, not a list.
        /// </summary>
        public AccountLocation AccountLocations { get; set; }

        public List<Printers> Printers { get; set; }

        public List<PrinterXref> PrintersXrefs { get; set; }

        public List<ShiftSchedule> ShiftSchedules { get; set; }

        public List<ShiftScheduleItem> ShiftScheduleItems { get; set; }

        public List<ReleaseNotes> ReleaseNotes { get; set; }

        public List<IconListItem> IconListItems { get; set; }

        public Settings Settings { get; set; }
        
        public List<PrinterFirmwareConfigXREF> PrinterFirmwareConfigXrefs { get; set; }

        public int BatchesServiceCallHttpStatusCode { get; set; }

        /// <summary>
        /// Defaults to false, so an instance that is never set reads as an invalid token.
        /// </summary>
        public bool IsTokenValid { get; set; }
    }
}
