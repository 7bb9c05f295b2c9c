namespace SharedClasses.Utilities
{
    /// <summary>
    /// Values of the "DescriptionToggle" and "SortToggle" preferences.
    /// </summary>
    public static class SettingsData
    {
        /// <summary>First shows the primary description, Second the secondary one.</summary>
        public static class DescToggle
        {
            public const int First = 0;
            public const int Second = 1;
        }

        public static class SortToggle
        {
            public const int First = 0;
            public const int Second = 1;
        }
    }
}
