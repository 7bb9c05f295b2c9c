/*
 * Returns the first ShiftSchedule row in the local database, or null when the table is empty.
 */
using System.Linq;
using SharedClasses.Model;
using SQLite;
using CalroLix.DataSources;

namespace CalroLix.DataSources
{
    class ShiftScheduleDataSource
    {
        public static ShiftSchedule getShiftSchedule()
        {
            using (SQLiteConnection db = new SQLiteConnection(DBConnections.DbPath))
			{
				 return db.Table<ShiftSchedule>().FirstOrDefault();
			}
        }
    }
}
