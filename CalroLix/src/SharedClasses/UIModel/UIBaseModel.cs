namespace SharedClasses.UIModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Defines the <see cref="UIBaseModel" />.
    /// </summary>
    public class UIBaseModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The SetProperty.
        /// </summary>
        /// <typeparam name="T">.</typeparam>
        /// <param name="backingStore">The backingStore<see cref="T"/>.</param>
        /// <param name="value">The value<see cref="T"/>.</param>
        /// <param name="propertyName">The propertyName<see cref="string"/>.</param>
        /// <param name="onChanged">The onChanged<see cref="Action"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
        {
            // Equal values return false without raising PropertyChanged, so bindings are not
            // refreshed for no-op sets.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
            {
                return false;
            }

            backingStore = value;

            // onChanged runs after the field is stored but before listeners are notified.
            onChanged?.Invoke();

            // The name comes from CallerMemberName, so a property setter calling without a name
            // reports its own name.
            OnPropertyChanged(propertyName);

            return true;
        }

        /// <summary>
        /// Defines the PropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The OnPropertyChanged.
        /// </summary>
        /// <param name="propertyName">The propertyName<see cref="string"/>.</param>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "") => this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
