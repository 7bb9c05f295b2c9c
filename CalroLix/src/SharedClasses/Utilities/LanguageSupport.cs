using System.Collections.Generic;
using CalroLix.Properties;
using SharedClasses.Model;

namespace SharedClasses.Utilities
{
    /// <summary>
    /// The languages the app's resources name (Language_0..2), each with its culture code.
    /// </summary>
    public class LanguageSupport
    {
        public List<GenericKeyValue> GetLanguages() => new List<GenericKeyValue>
        {
            new GenericKeyValue { Key = AppResources.Language_0, Value = "en" },
            new GenericKeyValue { Key = AppResources.Language_1, Value = "es" },
            new GenericKeyValue { Key = AppResources.Language_2, Value = "ar" },
        };
    }
}
