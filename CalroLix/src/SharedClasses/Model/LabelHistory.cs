/*
 * Records one printed label in the LabelHistory SQLite table. Each row holds ids and descriptions
 * for the printer, media, template, food item, location, account and user, with the label data and
 * image stored as strings. DropUserDataTable removes this table along with the other user tables.
 * ShallowCopy duplicates a record so it can be changed without touching the original.
 */
using System;
using SQLite;
namespace SharedClasses.Model
{
    [Table("LabelHistory")]
    public class LabelHistory
    {
        [PrimaryKey, AutoIncrement]
        public int RowId { get; set; }

        //LOCAL FIELD FOR WHAT PRINTER USED TO TRANSLATE LABEL
        public int PrinterId { get; set; }

        //webservie upload
        public int PrinterSetupId { get; set; }

        public int MediaTypeId { get; set; }

        public int LabelTypeId { get; set; }

        public int LabelTemplateId { get; set; }

        public int CategoryId { get; set; }

        public int FoodItemId { get; set; }

        public int FoodItemListId { get; set; }

        public int LocationId { get; set; }

        public string LocationCode { get; set; }

        public string PrimaryDescription { get; set; }

        public int Qty { get; set; }

        public string UserName { get; set; }

        public DateTime TimeStamp { get; set; }

        public string Custom { get; set; }

        public string Custom1 { get; set; }

        public string Custom2 { get; set; }

        public string LabelData { get; set; }

        public string LabelImage { get; set; }


        //webservice upload

        public int AccountId { get; set; }

        public string AccountDescription { get; set; }

        public int EndUserLoginId { get; set; }

        //LOCAL FIELD USER FOR WHAT PRINTER USED TO TRANSLATE LABEL
        public string FullName { get; set; }

        public string LocationDescription { get; set; }

        /// <summary>
        /// UploadDate, TimeStamp and ExpDate are non-nullable, so an unset date holds
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime UploadDate { get; set; }

        public string Reprint { get; set; }

        public DateTime ExpDate { get; set; }

        public string LabelTemplateDescription { get; set; }

        public string FoodItemDescription { get; set; }

        /// <summary>
        /// PrintDateTimestamp is a long kept separately from TimeStamp, and nothing here keeps the
        /// two in step.
        /// </summary>
        public long PrintDateTimestamp { get; set; }

        //LOCAL FIELD FOR WHAT PRINTER USED TO TRANSLATE LABEL
        public string Printer { get; set; }

        public string DeviceId { get; set; }

        /// <summary>
        /// MemberwiseClone copies every property, RowId included. All members are value types or
        /// strings, so changing the copy never alters the original.
        /// </summary>
        internal LabelHistory ShallowCopy()
        {
            return this.MemberwiseClone() as LabelHistory;
        }


    }
}
