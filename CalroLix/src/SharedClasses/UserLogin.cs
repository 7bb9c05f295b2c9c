namespace SharedClasses
{
    using SQLite;

    /// <summary>
    /// User Login.
    /// </summary>
    [Table("UserLogin")]
    public class UserLogin
    {
        /// <summary>
        /// Gets or sets Id of the session row.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int RowId { get; set; }

        /// <summary>
        /// Gets or sets accessToken.
        /// </summary>
        public string AccessToken { get; set; }

        /// <summary>
        /// Gets or sets Username.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Gets or sets endUserLoginId.
        /// </summary>
        public int EndUserLoginId { get; set; }

        /// <summary>
        /// Gets or sets accountDescription.
        /// </summary>
        public string AccountDescription { get; set; }

        /// <summary>
        /// Gets or sets fullName.
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// Gets or sets hostEnvironment.
        /// </summary>
        public string HostEnvironment { get; set; }

        /// <summary>
        /// Gets or sets issued.
        /// </summary>
        public string Issued { get; set; }

        /// <summary>
        /// Gets or sets location code.
        /// </summary>
        public string LocationCode { get; set; }

        /// <summary>
        /// Gets or sets login message.
        /// </summary>
        public string LoginMsg { get; set; }

        /// <summary>
        /// Gets or sets deviceId.
        /// </summary>
        public string DeviceId { get; set; }
    }
}
