namespace SharedClasses
{
    using Newtonsoft.Json;
    using SQLite;
    using System;
    using System.Collections.Generic;
    using SharedClasses.Model;

    /// <summary>
    /// Location class.
    /// </summary>
    [Table("AccountLocation")]
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class AccountLocation
    {
        /// <summary>
        /// Gets or sets RowId  - PK Autoincrement.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int RowId { get; set; }

        /// <summary>
        /// Gets or sets account Id.
        /// </summary>
        public int AccountId { get; set; }

        /// <summary>
        /// Gets or sets address 1.
        /// </summary>
        public string Address1 { get; set; }

        /// <summary>
        /// Gets or sets address 2.
        /// </summary>
        public string Address2 { get; set; }

        /// <summary>
        /// Gets or sets allowed offline days.
        /// </summary>
        public int? AllowedOfflineDays { get; set; }

        /// <summary>
        /// Gets or sets authorized franchise account Id.
        /// </summary>
        public int? AuthorizedFranchiseAccountId { get; set; }

        /// <summary>
        /// Gets or sets city name of the location.
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// Gets or sets created login Id.
        /// </summary>
        public int CreatedLoginId { get; set; }

        /// <summary>
        /// Gets or sets description of the location.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether location is deleted.
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Gets or sets location language Id.
        /// </summary>
        public int? LanguageId { get; set; }

        /// <summary>
        /// Gets or sets locating code. 4-6 alphanumeric.
        /// </summary>
        public string LocationCode { get; set; }

        /// <summary>
        /// Gets or sets locating Id.
        /// </summary>
        public int LocationId { get; set; }

        /// <summary>
        /// Gets or sets phone number of the location.
        /// </summary>
        public string Phone { get; set; }

        /// <summary>
        /// Gets or sets stateprovinceId.
        /// </summary>
        public int StateProvinceId { get; set; }

        /// <summary>
        /// Gets or sets timezone of the location.
        /// </summary>
        public string TimeZone { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether use default shift schedule.
        /// </summary>
        public bool UseDefaultShiftSchedule { get; set; }

        /// <summary>
        /// Gets or sets the zipcode of the location.
        /// </summary>
        public string Zip { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether online toggle is allowed for the app.
        /// </summary>
        public bool IsToggleAllowed { get; set; }

        /// <summary>
        /// Gets or sets the created date of the location.
        /// </summary>
        public DateTimeOffset CreatedDate { get; set; }

        /// <summary>
        /// Gets or sets the changed date of the location.
        /// </summary>
        public DateTimeOffset ChangeDate { get; set; }

        /// <summary>
        /// Gets or sets list of Printers in the location.
        /// </summary>
        [Ignore]
        public List<PrinterSetup> Printers { get; set; }

        /// <summary>
        /// Gets or sets the time stamp.
        /// </summary>
        [Ignore]
        public string TimeStamp { get; set; }

        /// <summary>
        /// Gets or sets the account.
        /// </summary>
        [Ignore]
        public string Account { get; set; }
    }

    /// <summary>
    /// Location class.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class Location
    {
        /// <summary>
        /// Gets or sets location Id.
        /// </summary>
        public int LocationId { get; set; }

        /// <summary>
        /// Gets or sets locating code. 4-6 alphanumeric.
        /// </summary>
        public string LocationCode { get; set; }

        /// <summary>
        /// Gets or sets description of the location.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets status of the location.
        /// </summary>
        public bool Status { get; set; }

        /// <summary>
        /// Gets or sets status Id of the location.
        /// </summary>
        public int StatusId { get; set; }

        /// <summary>
        /// Gets or sets status code of the location.
        /// </summary>
        public object StatusCode { get; set; }

        /// <summary>
        /// Gets or sets http status code of the location.
        /// </summary>
        public int HttpStatusCode { get; set; }

        /// <summary>
        /// Gets or sets message.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets settings.
        /// </summary>
        public Settings Settings { get; set; }
    }
}
