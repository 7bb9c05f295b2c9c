/*
 * Adds INotifyDataErrorInfo to the base view model. Property setters call Validate with a rule,
 * and errors are kept per property name. Each call raises PropertyChanged for HasErrors and raises
 * ErrorsChanged, so bindings refresh their error display.
 */
using CalroLix.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace SharedClasses.ViewModel
{
    public class BaseValidationViewModel : BaseViewModel, INotifyDataErrorInfo
    {
        /// <summary>
        /// Holds at most one message per property, because Validate removes the old entry before
        /// adding a new one.
        /// </summary>
        private readonly IDictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();

        public BaseValidationViewModel(INavService navService) : base(navService)
        {

        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool HasErrors => _errors?.Any(x => x.Value?.Any() == true) == true;

        public IEnumerable GetErrors(string propertyName)
        {
            if (string.IsNullOrWhiteSpace(propertyName))
            {
                return _errors.SelectMany(x => x.Value);
            }

            if (_errors.ContainsKey(propertyName) && _errors[propertyName].Any())
            {
                return _errors[propertyName];
            }
            return new List<string>();
        }

        /// <summary>
        /// A rule that returns true marks the property invalid; false or a null rule clears its
        /// error. Notifications are raised even when nothing changed.
        /// </summary>
        protected void Validate(Func<bool> rule, string error, [CallerMemberName] string propertyName = "")
        {
            if (_errors.ContainsKey(propertyName))
            {
                _errors.Remove(propertyName);
            }
            if (rule?.Invoke() == true)
            {
                _errors.Add(propertyName, new List<string>() { error });
            }
            OnPropertyChanged("HasErrors");
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }
    }
}
