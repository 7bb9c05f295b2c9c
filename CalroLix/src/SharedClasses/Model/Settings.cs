/*
 * Row type for the Settings SQLite table. It is serialized with camelCase JSON names and holds the
 * app's option flags.
 */
using SQLite;
using Newtonsoft.Json;


namespace SharedClasses.Model
{
    [Table("Settings")]
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class Settings
    {


        [PrimaryKey, AutoIncrement]
        public int RowId { get; set; }

        /// <summary>
        /// An int, unlike the bool flags below, so it is stored and sent as a number.
        /// </summary>
        public int AllowOffline { get; set; }
        public bool DisplaySecondaryDescription { get; set; }
        public bool EnableReprint { get; set; }

        public bool CreateLocalFood { get; set; }
        public bool CreateLocalBatch { get; set; }

        public bool AutoLogIn { get; set; }
        public bool IsInternalAccount { get; set; }
    }
}
