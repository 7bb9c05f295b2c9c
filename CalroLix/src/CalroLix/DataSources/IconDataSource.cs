/*
 * Reads IconListItem rows from the local SQLite database, and each call opens and disposes its own
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharedClasses.Model;
using SQLite;

namespace CalroLix.DataSources
{
    public class IconDataSource
    {
        public static List<IconListItem> GetAllIcons()
        {
            try
            {
                using (SQLiteConnection db = new SQLiteConnection(DBConnections.DbPath))
                {
                    return db.Table<IconListItem>().ToList();
                }
            }
            catch (Exception)
            {
            }

            // Reached only when the query throws, so callers get null instead of an exception.
            return null;
        }

        public static IconListItem GetIcon(int iconId)
        {
            using (SQLiteConnection db = new SQLiteConnection(DBConnections.DbPath))
            {
                // An iconId of 0 returns the first stored icon instead of a match. Any other id
                // with no matching row gives null.
                IconListItem icon = iconId == 0 ? db.Table<IconListItem>().FirstOrDefault() :
                    db.Table<IconListItem>().FirstOrDefault(lt => lt.IconId == iconId);

                return icon;
            }
        }
    }
}
