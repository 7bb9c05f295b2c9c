/*
 * Maps a label template to the LabelTemplate SQLite table. It holds the template's account, label
 * type, expiration unit settings, several boolean flags and a BoundingBox string. Its LabelElement
 * rows live in their own table, tied by LabelTemplateId, and are attached in memory through
 * LabelElements.
 */
using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using SQLite;

namespace SharedClasses.Model
{
    [Table("LabelTemplate")]
    public class LabelTemplate
    {
        /// <summary>
		/// Name:  RowId
		/// Desc:  Local property used by client app for DB inserts, returns RowId to web service
		/// </summary>
		[PrimaryKey, AutoIncrement]
        public int RowId { get; set; }

        public int LabelTemplateId { get; set; }

        public int AccountId { get; set; }

        public int LabelTypeId { get; set; }

        public int ExpirationUnitTypeId { get; set; }

        public decimal ExpirationUnitValue { get; set; }

        public string Description { get; set; }

        public bool IsDefault { get; set; }

        public DateTimeOffset CreatedDate { get; set; }

        public DateTimeOffset ChangeDate { get; set; }

        public bool IsDeleted { get; set; }

        public int FoodItemListId { get; set; }

        public bool IsEnableCustomization { get; set; }

        public bool IsNutritional { get; set; }

        public string BoundingBox { get; set; }

        public bool IsMaster { get; set; }

        public bool IsGNG { get; set; }

        public bool IsPrep { get; set; }

        public bool ForStreet { get; set; }

        /// <summary>
        /// Neither stored as a column nor serialized to JSON, and the constructor leaves it null.
        /// It therefore stays null after any database read or deserialization until code fills it.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public ObservableCollection<LabelElement> LabelElements { get; set; }

        public LabelTemplate()
        {
        } 

    }
}
