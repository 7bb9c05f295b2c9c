namespace SharedClasses
{
    using Newtonsoft.Json;

    /// <summary>
    /// User class.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class User
    {
        /// <summary>
        /// Gets or sets end user login id.
        /// </summary>
        public int EndUserLoginID { get; set; }

        /// <summary>
        /// Gets or sets fullname of the user.
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether user is using temporary password.
        /// </summary>
        public bool IsTemporaryPassword { get; set; }

        /// <summary>
        /// Gets or sets preffered language Id of the user.
        /// </summary>
        public int LanguageId { get; set; }

        /// <summary>
        /// Gets or sets locale code.
        /// </summary>
        public string LocaleCode { get; set; }

        /// <summary>
        /// Gets or sets account Id.
        /// </summary>
        public int AccountID { get; set; }

        /// <summary>
        /// Gets or sets account desctiption.
        /// </summary>
        public string AccountDescription { get; set; }

        /// <summary>
        /// Gets or sets accessToken.
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// Gets or sets location Id.
        /// </summary>
        public int LocationId { get; set; }

        /// <summary>
        /// Gets or sets locating code. 4-6 alphanumeric.
        /// </summary>
        public string LocationCode { get; set; }

        /// <summary>
        /// Gets or sets status of the login event.
        /// </summary>
        public bool Status { get; set; }

        /// <summary>
        /// Gets or sets status id of the login.
        /// </summary>
        public int StatusId { get; set; }

        /// <summary>
        /// Gets or sets login status code.
        /// </summary>
        public string StatusCode { get; set; }

        /// <summary>
        /// Gets or sets http status code of the update.
        /// </summary>
        public int HttpStatusCode { get; set; }

        /// <summary>
        /// Gets or sets message.
        /// </summary>
        public string Message { get; set; }
    }

    /// <summary>
    /// AuthUser class.
    /// </summary>
    public class AuthUser
    {
        /// <summary>
        /// Gets or sets username.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Gets or sets password.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets location code.
        /// </summary>
        public string LocationCode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether id used for login with locationcode success.
        /// </summary>
        public bool LoginWithLocationCodeOnlyIsValid { get; set; }
    }
}
