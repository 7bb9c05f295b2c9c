/*
 * Maps preparation rules for a food item to the FoodItemPrep SQLite table. These cover shelf life
 * and thaw time split into days, hours and minutes, message texts and five custom strings. The
 * numbers are not nullable, so a value the source omits reads back as 0.
 */
using SQLite;

namespace SharedClasses.Model
{
	[Table("FoodItemPrep")]
	public class FoodItemPrep
	{
		
		/// <summary>
		/// Name:  RowId
		/// Desc:  Local property used by client app for DB inserts
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public int RowId { get; set; }

		public int PrepId { get; set; }

		public int FoodItemId { get; set; }

		public double ThawTime { get; set; }

		public double ShelfLifeDays { get; set; }

		public double ShelfLifeHours { get; set; }

		public double ShelfLifeMinutes { get; set; }

		public string ShelfLifeMessage { get; set; }

		public string ExpirationMessage { get; set; }

		public string PrepMessage { get; set; }

		/// <summary>
		/// ThawDays is an int while the other parts are doubles, so a fractional day must be
		/// carried in hours or minutes.
		/// </summary>
		public int ThawDays { get; set; }

		public double ThawHours { get; set; }

		public double ThawMinutes { get; set; }

		public string ThawMessage { get; set; }

		public int Eod { get; set; }

		public int NumShifts { get; set; }

		public string Custom1 { get; set; }

		public string Custom2 { get; set; }

		public string Custom3 { get; set; }

		public string Custom4 { get; set; }

		public string Custom5 { get; set; }


		public FoodItemPrep() { }

    }
}
