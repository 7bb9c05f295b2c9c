/*
 * Finds the PrinterXref row whose PrinterId and LabelId match the setup's PrinterId and
 * LabelTypeId, or null when none does.
 */
using SharedClasses.Model;
using SQLite;
using System.Linq;

namespace CalroLix.DataSources
{
    class PrinterXREFDataSource
    {
        public static PrinterXref GetPrinterXREF(PrinterSetup ps)
        {
            using (SQLiteConnection db = new SQLiteConnection(DBConnections.DbPath))
            {
                return db.Table<PrinterXref>().FirstOrDefault(px => px.PrinterId == ps.PrinterId && px.LabelId == ps.LabelTypeId);
            }
        }
    }
}
