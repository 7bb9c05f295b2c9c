/*
 * Reads every MediaTypes row, and takes the default media type id from the first row returned.
 */
using System.Collections.Generic;
using System.Linq;
using SharedClasses.Model;
using SQLite;

namespace CalroLix.DataSources
{
    class MediaTypeDataSource
    {
        /// <summary>
        /// Runs the full table query again on every access.
        /// </summary>
        public static int GetDefaultMediaTypeID => GetMediaType().FirstOrDefault().MediaTypeId;


        public static List<MediaTypes> GetMediaType()
        {
            using (SQLiteConnection db = new SQLiteConnection(DBConnections.DbPath))
            {
                return db.Table<MediaTypes>().ToList();
            }
        }


    }
}
