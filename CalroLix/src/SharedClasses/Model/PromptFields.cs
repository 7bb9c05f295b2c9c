/*
 * Holds one prompt for a label element, identified by LabelTemplateId and LabelElementId.
 * PromptLabel, PromptText and IsRequired go through UIBaseModel's SetProperty, while the others
 * are plain properties.
 */
using CalroLix.Utilities;
using Xamarin.Forms;
using SharedClasses.UIModel;

namespace SharedClasses.Model
{
    public class PromptFields : UIBaseModel
    {
        public int LabelTemplateId { get; set; }
        public int LabelElementId { get; set; }

        private bool _isRequired; 
        /// <summary>
        /// Equation, RequiredText, PromptText and FieldEntryValue start as empty strings rather
        /// than null.
        /// </summary>
        public string Equation { get; set; } = "";

        public string RequiredText { get; set; } = "";

        private string _promptLabel;
        public string PromptLabel
        {
            get => _promptLabel;
            set => SetProperty(ref _promptLabel, value);
        }

        private string _promptText = "";
        public string PromptText
        {
            get => _promptText;
            set => SetProperty(ref _promptText, value);
        }
        public string FieldEntryValue { get; set; } = "";

        public bool IsRequired
        {
            get => _isRequired;
            set => SetProperty(ref _isRequired, value);
        }
    }
}
