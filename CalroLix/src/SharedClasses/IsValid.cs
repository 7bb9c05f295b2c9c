namespace SharedClasses
{
    /// <summary>
    /// Is validBase class.
    /// </summary>
    internal class IsValid
    {
        /// <summary>
        /// Gets or sets a value for Result.
        /// </summary>
        public bool Result { get; set; }
    }
}
