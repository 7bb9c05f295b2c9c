/*
 * Maps one nutrition record for a food item to the FoodItemNutrition SQLite table. Records arrive
 * as RestResult.FoodItemNutriList, and DropWebServiceDataTables drops this table. Every nutrient
 * value is a string, so the class keeps exactly the text it is given and does no parsing,
 * arithmetic or validation. Code that totals or compares amounts has to convert them first.
 */
using SQLite;

namespace SharedClasses.Model
{
	/// <summary>
	/// The Table attribute fixes the table name, so renaming the class does not move the stored
	/// data.
	/// </summary>
	[Table("FoodItemNutrition")]
    public class FoodItemNutrition
    {
		
		/// <summary>
		/// Name:  RowId
		/// Desc:  Local property used by client app for DB inserts, returns RowId to web service
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public int? RowId { get; set; }

	    /// <summary>
	    /// RowId above is the SQLite key assigned on insert, and NutritionID is an ordinary column
	    /// beside it. Nothing here keeps NutritionID unique, so inserting the same record twice
	    /// gives two rows with different RowIds.
	    /// </summary>
	    public int NutritionID { get; set; }

        /// <summary>
        /// Nullable, so a nutrition row can exist with no FoodItemId. Lookups by food item must
        /// allow for null.
        /// </summary>
        public int? FoodItemId { get; set; }

        public string ServingsPerContainer { get; set; }

        public string ServingSize { get; set; }

        public string Calories { get; set; }

        public string TotalFat { get; set; }

        /// <summary>
        /// Many nutrients have a companion field with a P suffix, such as TotalFatP beside
        /// TotalFat. The two are independent strings, and nothing here keeps them consistent.
        /// </summary>
        public string TotalFatP { get; set; }

        public string SaturatedFat { get; set; }

        public string SaturatedFatP { get; set; }        

        /// <summary>
        /// TransFat, the two unsaturated fats, both fiber subtypes, TotalSugars, SugarAlcohol and
        /// OtherCarbohydrates have no P companion.
        /// </summary>
        public string TransFat { get; set;  }        

        public string PolyunsaturatedFat { get; set; }        

        public string MonounsaturatedFat { get; set; }        

        public string Cholesterol { get; set; }

        public string CholesterolP { get; set; }        

        public string Sodium { get; set; }

        public string SodiumP { get; set; }        

        public string TotalCarbohydrate { get; set; }

        public string TotalCarbohydrateP { get; set; }     

        public string DietaryFiber { get; set; }

        public string DietaryFiberP { get; set; }     

        public string SolubleFiber { get; set; }   

        public string InsolubleFiber { get; set; }

        public string TotalSugars { get; set; }

        public string IncludesAddedSugars { get; set; }

        public string IncludesAddedSugarsP { get; set; }

        public string SugarAlcohol { get; set; }  

        public string OtherCarbohydrates { get; set; }

        public string Protein { get; set; }

        public string ProteinP { get; set; }

        public string VitaminD { get; set; }

        public string VitaminDP { get; set; }

        public string Calcium { get; set; }

        public string CalciumP { get; set; }       

        public string Iron { get; set; }

        public string IronP { get; set; }      

        public string Potassium { get; set; }

        public string PotassiumP { get; set; }        

        public string VitaminA { get; set; }

        public string VitaminAP { get; set; }

        public string VitaminC { get; set; }

        public string VitaminCP { get; set; }      

        public string VitaminE { get; set; }

        public string VitaminEP { get; set; }

        public string VitaminK { get; set; }

        public string VitaminKP { get; set; }      

        public string Thiamin { get; set; }

        public string ThiaminP { get; set; } 

        public string Riboflavin { get; set; }


        public string RiboflavinP { get; set; }

        public string Niacin { get; set; }


        public string NiacinP { get; set; }

        public string VitaminB6 { get; set; }


        public string VitaminB6P { get; set; }

        public string Folate { get; set; }


        public string FolateP { get; set; }

        public string VitaminB12 { get; set; }


        public string VitaminB12P { get; set; }

        public string Biotin { get; set; }


        public string BiotinP { get; set; }

        public string PantothenicAcid { get; set; }


        public string PantothenicAcidP { get; set; }

        public string Phosphorus { get; set; }


        public string PhosphorusP { get; set; }

        public string Iodine { get; set; }


        public string IodineP { get; set; }

        public string Magnesium { get; set; }


        public string MagnesiumP { get; set; }

        public string Zinc { get; set; }


        public string ZincP { get; set; }

        public string Selenium { get; set; }


        public string SeleniumP { get; set; }

        public string Copper { get; set; }


        public string CopperP { get; set; }

        public string Manganese { get; set; }


        public string ManganeseP { get; set; }

        public string Chromium { get; set; }


        public string ChromiumP { get; set; }

        public string Molybdenum { get; set; }


        public string MolybdenumP { get; set; }

        public string Chloride { get; set; }


        public string ChlorideP   { get; set; }

		/// <summary>
		/// CaloriesFromFat is declared after the minerals rather than beside Calories, and it also
		/// has no P companion.
		/// </summary>
		public string CaloriesFromFat { get; set; }


		/// <summary>
		/// sqlite-net's generic query methods require a public parameterless constructor, which
		/// this provides.
		/// </summary>
		public FoodItemNutrition() { }

    }
}
