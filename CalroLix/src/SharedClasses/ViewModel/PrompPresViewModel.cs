/*
 * Holds the prompt preservation time length as a bound integer, loaded at construction from the
 * user info entry keyed "Prompt Preservation", with 30 used when no entry exists. Every assignment
 * to TimeLength notifies both TimeLength and the derived TimeLengthLabel, then writes the value
 * back to the same entry unless it is below 30.
 */
using CalroLix.DataSources;
using CalroLix.Properties;
using SharedClasses.Model;
using System;
using System.Globalization;
using System.Windows.Input;

namespace SharedClasses.ViewModel
{
    /// <summary>
    /// Prompt preservation class.
    /// </summary>
    public class PrompPresViewModel : BaseViewModel
    {
        private int timelength;

        /// <summary>
        /// Initializes a new instance of the <see cref="PrompPresViewModel"/> class.
        /// </summary>
        public PrompPresViewModel()
        {
            Title = AppResources.prompt_preservation_header;
            IsBackButtonVisible = true;
            SettingsSelectedColor = "#FFFFFF";
            // Assigning through the property rather than the field means the loaded value is also
            // notified and written back once; for example an entry of "45" is parsed with the
            // invariant culture and saved again as "45".
            TimeLength = Convert.ToInt32(UserInfoDataSource.GetUserInfo("Prompt Preservation")?.Value ?? "30", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets TimeLength.
        /// </summary>
        public int TimeLength
        {
            get
            {
                return timelength;
            }

            set
            {
                timelength = value;
                OnPropertyChanged("TimeLength");
                // TimeLengthLabel has no field or setter of its own, so this notification is what
                // refreshes its bound text.
                OnPropertyChanged("TimeLengthLabel");
                SavePromptPres();
            }
        }

        /// <summary>
        /// Time length label for binding.
        /// </summary>
        public string TimeLengthLabel
        {
            get { return string.Format(CultureInfo.InvariantCulture, "{0} {1}", TimeLength, AppResources.prompt_preservation_timeType); }
        }

        /// <summary>
        /// On backpress command.
        /// </summary>
        public ICommand BackTo { get; set; }

        private void SavePromptPres()
        {
            try
            {
                if (ValidateNumber())
                {
                    return;
                }

                UserInfoDataSource.UpdateUserInfo(new UserInfo() { Key = "Prompt Preservation", Value = TimeLength.ToString(CultureInfo.InvariantCulture) });
            }
            catch (Exception)
            {
            }
        }

        internal bool ValidateNumber()
        {
            // Returns true when the value is too small to keep, so 29 is not saved while 30 is.
            return TimeLength < 30;
        }
    }
}
