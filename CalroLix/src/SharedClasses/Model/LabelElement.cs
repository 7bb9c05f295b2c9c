using System;
using Newtonsoft.Json;
using SQLite;

namespace SharedClasses.Model
{
    /// <summary>
    /// Local table of drawable elements on a label template, linked by LabelTemplateId.
    /// </summary>
    [Table("LabelElement")]
    public class LabelElement
    {
        private string _equation;

        private bool _isPromtEnable;

        /// <summary>
        /// Name:  RowId
        /// Desc:  Local property used by client app for DB inserts, returns RowId to web service
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int RowId { get; set; }

        public int LabelElementId { get; set; }

        public int LabelTemplateId { get; set; }

        public int PosX { get; set; }

        public int PosY { get; set; }

        public float FontSize { get; set; }

        public string Text { get; set; }

        public int Height { get; set; }

        public int Width { get; set; }

        public string SourceUrl { get; set; }

        public string FieldName { get; set; }

        /// <summary>
        /// Min and Max are stored as strings.
        /// </summary>
        public string Min { get; set; }

        public string Max { get; set; }

        public int TextOrientationId { get; set; }

        /// <summary>
        /// Setting Equation recomputes IsPromtEnable, which in turn recomputes
        /// IsPromtRequiredEnable, so both flags always track the current equation text.
        /// </summary>
        public string Equation
        {
            get => _equation;
            set
            {
                _equation = value;

                // Case-insensitive match, so "prompt" or "PROMPT" anywhere in the equation enables
                // prompting; null or whitespace disables it.
                IsPromtEnable = (!string.IsNullOrWhiteSpace(Equation) &&
                    Equation.Contains("Prompt", StringComparison.InvariantCultureIgnoreCase));
            }
        }

        public DateTimeOffset ChangeDate { get; set; }

        public bool IsDeleted { get; set; }

        public decimal Rotation { get; set; }

        public int Type { get; set; }

        public string BarcodeFormat { get; set; }

        public string FontStyle { get; set; }

        /// <summary>
        /// Excluded from JSON because it is derived from Equation; it is still stored as a database
        /// column.
        /// </summary>
        [JsonIgnore]
        public bool IsPromtEnable
        {
            get => _isPromtEnable;
            set
            {
                _isPromtEnable = value;

                // Equation is dereferenced here; this stays non-null only because IsPromtEnable is
                // false whenever Equation is null or blank, and && short-circuits.
                IsPromtRequiredEnable = (IsPromtEnable && Equation.Contains("REQ", StringComparison.InvariantCultureIgnoreCase));
            }
        }

        [JsonIgnore]
        public bool IsPromtRequiredEnable { get; set; }

        /// <summary>
        /// Desc: This prop, and CornerRadius are used for drawing BoundingBoxes
        /// </summary>
        public int Thickness { get; set; }

        /// <summary>
        /// Desc: This prop, and Thickness are used for drawing BoundingBoxes
        /// </summary>
        public int CornerRadius { get; set; }

        /// <summary>
        /// Desc: This prop is used for drawing Circle
        /// </summary>
        public int CircleDiameter { get; set; }

        public LabelElement() { }
    }
}
