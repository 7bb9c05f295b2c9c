/*
 * Row type for the UserInfo SQLite table: a key and value with a Modified time.
 */
using System;
using System.Collections.Generic;
using SQLite;
using Newtonsoft.Json;

namespace SharedClasses.Model
{
    [Table("UserInfo")]
    public class UserInfo
    {
        [PrimaryKey, AutoIncrement]
        public int RowId { get; set; }

        public string Key { get; set; }
        public string Value { get; set; }

        public DateTime Modified { get;set; }

        /// <summary>
        /// Not a column, so SQLite skips this list.
        /// </summary>
        [Ignore]
        public List<ReleaseNote> UserList { get; set; }
    }
}
