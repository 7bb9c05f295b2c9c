namespace SharedClasses.Utilities
{
    public class Enums
    {
        /// <summary>
        /// The numeric values are fixed and the names are used as they stand.
        /// </summary>
        public enum Sync
        {
            Na = 0,
            Started = 1,
            Completed = 2,
            RefreshData = 3,
        }

        /// <summary>
        /// Which description a list shows; the value is the stored "DescriptionToggle" preference.
        /// </summary>
        public enum DescriptionSelected
        {
            Primary = 0,
            Secondary = 1,
        }
    }
}
