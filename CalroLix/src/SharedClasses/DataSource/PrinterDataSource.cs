/*
 * Opens a SQLite connection on DBConnections.DbPath for a single call and returns every Printers
 * row as a list, closing the connection before returning.
 */
using System.Collections.Generic;
using System.Linq;
using CalroLix.DataSources;
using SharedClasses.Model;
using SQLite;

namespace SharedClasses.DataSource
{
    class PrinterDataSource
    {
        public static List<Printers> GetPrinters()
        {
            using (var conn = new SQLiteConnection(DBConnections.DbPath, true))
            {
                return conn.Table<Printers>().ToList();
            }
        }
    }
}
