/*
 * Lists every ShiftScheduleItem for one schedule id. An id with no items yields an empty list, and
 * each call opens its own connection.
 */
using SharedClasses.Model;
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace CalroLix.DataSources
{
    class ShiftScheduleItemDataSource
    {
        public static List<ShiftScheduleItem> getShiftScheduleItems(int shiftScheduleID)
        {
            using (SQLiteConnection db = new SQLiteConnection(DBConnections.DbPath))
            {
                return db.Table<ShiftScheduleItem>().Where(ssi => ssi.ShiftScheduleId == shiftScheduleID).ToList();
            }
        }
    }
}
