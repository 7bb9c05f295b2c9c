/*
 * Reads and writes the PrinterSetup and PrinterConfigSetup tables. Synchronous methods open a
 * short-lived SQLiteConnection on DBConnections.DbPath, while async methods go through the shared
 * DBManager.Instance. Methods that select a printer first clear IsActive on every active row, then
 * write the chosen row with IsActive set to 1. That order must hold, or the chosen row would be
 * cleared too. DeletePrinter depends on UpdatePrinter to pick a new active printer when the active
 * one is removed. Many methods return null, zero or nothing when an exception occurs.
 */
using SharedClasses.DataSources;
using SharedClasses.Model;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SharedClasses.Utilities;

namespace CalroLix.DataSources
{
    public class PrinterSetupDataSource
    {
        /// <summary>
        /// Returns every PrinterSetup row, active or not.
        /// </summary>
        public static List<PrinterSetup> GetPrinterSetup()
        {
            using (SQLiteConnection db = new SQLiteConnection(DBConnections.DbPath))
            {
                return db.Table<PrinterSetup>().ToList();
            }
        }

        /// <summary>
        /// Gives null when DBManager throws, so callers must check for null as well as an empty
        /// list.
        /// </summary>
        public async static Task<List<PrinterSetup>> GetPrinterSetupAsync()
        {
            try
            {
                return await SharedClasses.DataSources.DBManager.Instance.GetAllTableDataAsync<PrinterSetup>();
            }
            catch (Exception)
            {
                return null;
            }
        }


        public static void ResetPrinterActiveStatus()
        {
            using (SQLiteConnection db = new SQLiteConnection(DBConnections.DbPath))
            {
                // The query runs when the foreach enumerates it. Each matching row is then set to
                // 0 and updated one at a time on the same connection.
                TableQuery<PrinterSetup> activePrinters = db.Table<PrinterSetup>().Where(ps => ps.IsActive == 1);
                if (activePrinters != null)
                {
                    foreach (var p in activePrinters)
                    {
                        p.IsActive = 0;
                        db.Update(p);
                    }
                }
            }
        }

       /// <summary>
       /// A single SQL UPDATE does the same work as ResetPrinterActiveStatus, and returns whatever
       /// DBManager's ExecuteAsync reports.
       /// </summary>
       public async static Task<int> ResetPrinterActiveStatusAsync()
        {
            return await SharedClasses.DataSources.DBManager.Instance.ExecuteAsync("Update  PrinterSetup  set IsActive =0 where IsActive=1");
        }

        internal async static Task<List<PrinterConfigSetup>> GetAllPrinterConfigSetup()
        {
            return await SharedClasses.DataSources.DBManager.Instance.GetAllTableDataAsync<PrinterConfigSetup>();
        }

        /// <summary>
        /// Loads all PrinterSetup rows through DBManager and filters them in memory by exact MAC
        /// match. Gives null when none matches.
        /// </summary>
        internal static PrinterSetup GetPrinterSetupByMacAddress(string macAddress)
        {
            return SharedClasses.DataSources.DBManager.Instance.GetAllTableData<PrinterSetup>().
                    FirstOrDefault(p => p.MacAddress == macAddress);
        }

        /// <summary>
        /// Upserts by MAC address and makes this printer the only active one; returns an empty
        /// string for null.
        /// </summary>
        public static string UpdatePrinter(PrinterSetup psd)
        {
            string retVal = string.Empty;
            if (psd != null) {
                // The reset runs before the existence check, so every other printer loses its
                // active flag even when this call only updates an existing one.
                ResetPrinterActiveStatus();
                using (SQLiteConnection db = new SQLiteConnection(DBConnections.DbPath))
                {
                    // Existence is tested by MacAddress, but db.Update matches rows on the primary
                    // key. psd must therefore carry the stored row's key for the update to reach
                    // it.
                    int p = db.Table<PrinterSetup>().Count(ps => ps.MacAddress == psd.MacAddress);
                    if (p > 0)
                     {
                        psd.IsActive = 1;
                        db.Update(psd);
                        retVal = "Printer Updated";

                        // dictEvent is a shared static dictionary. It is cleared first so only
                        // this printer event gets sent.
                        TrackEvent.dictEvent.Clear();
                        TrackEvent.dictEvent.Add("Updated Printer", psd.PrinterName);
                        TrackEvent.TrackThisEvent(TrackEvent.dictEvent);
                    }
                    else {
                        psd.IsActive = 1;
                        // A new MAC address is inserted as a new row, already marked active.
                        db.Insert(psd);
                        retVal = "Entry Added";

                        TrackEvent.dictEvent.Clear();
                        TrackEvent.dictEvent.Add("Add Printer", psd.PrinterName);
                        TrackEvent.TrackThisEvent(TrackEvent.dictEvent);
                    } 
                }
            }

            return retVal;
        }

        public static string InsertPrinter(List<PrinterSetup> psds)
        {
            string retVal = string.Empty;
            // An empty list returns an empty string without opening the database.
            if (psds?.Count == 0)
            {
                return retVal;
            }

            using (SQLiteConnection db = new SQLiteConnection(DBConnections.DbPath))
            {
                // GetTableInfo lists the table's columns. No columns means the PrinterSetup table
                // does not exist yet, so nothing is inserted and an empty string is returned.
                bool isMigrated = db.GetTableInfo("PrinterSetup").Any();

                if (!isMigrated)
                {
                    return "";
                }

                // "OR REPLACE" overwrites a stored row on a key conflict, and true runs all
                // inserts in one transaction. Three rows give "Printers Added: 3".
                int rowsAffected = db.InsertAll(psds, "OR REPLACE", true);
                retVal = "Printers Added: " + rowsAffected;
            }

            return retVal;
        }

        /// <summary>
        /// Deletes by primary key. If the deleted row was active, the remaining rows are reloaded
        /// and the first one whose PrinterSetupId is not 99 goes to UpdatePrinter, which makes it
        /// the active printer. If no such row exists, UpdatePrinter receives null and changes
        /// nothing. Returns the number of rows deleted, 0 for a null argument.
        /// </summary>
        public async static Task<int> DeletePrinter(PrinterSetup psd)
        {
            int rowAffected = 0;
            if (psd != null)
            {
                using (SQLiteConnection db = new SQLiteConnection(DBConnections.DbPath))
                {
                    rowAffected = db.Delete(psd);
                    if (psd.IsActive == 1 && rowAffected > 0)
                    { 
                        var prs = await GetPrinterSetupAsync();                        
                        UpdatePrinter(prs?.FirstOrDefault(p => p.PrinterSetupId != 99));
                    }
                }
            }
            return rowAffected;
        }

        /// <summary>
        /// Removes every row whose PrinterName is exactly 'Demo'.
        /// </summary>
        public async static Task DeleteDemoPrinterAsync()
        {
           await SharedClasses.DataSources.DBManager.Instance.ExecuteAsync("Delete from PrinterSetup where PrinterName='Demo'");
        }

        /// <summary>
        /// Returns the first row with IsActive = 1, or null when no printer is active.
        /// </summary>
        public static PrinterSetup GetActivePrinterSetup()
        {
            using (SQLiteConnection db = new SQLiteConnection(DBConnections.DbPath))
            {
                return db.Table<PrinterSetup>().Where(ap => ap.IsActive == 1).FirstOrDefault();
            }
        }

        /// <summary>
        /// Gives null both when no printer is active and when the query throws.
        /// </summary>
        public async static Task<PrinterSetup> GetActivePrinterSetupAsync()
        {
            try
            {
                var result = await SharedClasses.DataSources.DBManager.Instance.GetDataByQueryAsync<PrinterSetup>("select * from PrinterSetup where IsActive=1");

                return result?.FirstOrDefault();
            }
            catch (Exception)
            {

            }

            return null;
        }

        /// <summary>
        /// Joins the active setup with its Printers, MediaType, LabelType and LabelTemplate rows to
        /// build one display record. The joins are inner joins, so an active setup missing any of
        /// those lookup rows yields null.
        /// </summary>
        public static PrinterSetupDisplay GetActivePrinterSetupDisplay()
        {
            using (SQLiteConnection db = new SQLiteConnection(DBConnections.DbPath))
            {
                return db.Query<PrinterSetupDisplay>("SELECT a.IsActive, a.PrinterSetupID,a.PrinterName,a.MacAddress,a.FriendlyName, a.PrinterID, b.PrinterDesc, c.MediaTypeID, c.MediaType,d.Description as LabelTypeDesc, e.Description as LabelTemplateDesc, d.LabelTypeID, e.LabelTemplateID, b.Amplification FROM PrinterSetup a " +
                                                    " inner join Printers b on a.PrinterID = b.PrinterID " +
                                                    " inner join MediaType c on a.MediaTypeID = c.MediaTypeID" +
                                                    " inner join LabelType d on a.LabelTypeID = d.LabelTypeID" +
                                                    " inner join LabelTemplate e on a.LabelTemplateID = e.LabelTemplateID where IsActive = ?", 1).FirstOrDefault();
            }
        }

        /// <summary>
        /// Same join as the synchronous version, with PrinterType also selected. Returns
        /// FindAsyncWithQuery's result for IsActive = 1, or null on an exception.
        /// </summary>
        public async static Task<PrinterSetupDisplay> GetActivePrinterSetupDisplayAsync()
        {
           
            try
            {
				string printerQuery = "SELECT a.IsActive,a.PrinterType,a.PrinterSetupID,a.PrinterName,a.MacAddress,a.FriendlyName, a.PrinterID, b.PrinterDesc, c.MediaTypeID, " +
				 " c.MediaType,d.Description as LabelTypeDesc, e.Description as LabelTemplateDesc, d.LabelTypeID, e.LabelTemplateID, b.Amplification FROM PrinterSetup a " +
						  " inner join Printers b on a.PrinterID = b.PrinterID " +
						  " inner join MediaType c on a.MediaTypeID = c.MediaTypeID" +
						  " inner join LabelType d on a.LabelTypeID = d.LabelTypeID" +
						  " inner join LabelTemplate e on a.LabelTemplateID = e.LabelTemplateID where IsActive = ?";

				return await DBManager.Instance.FindAsyncWithQuery<PrinterSetupDisplay>(printerQuery,1);
            }
            catch (Exception)
            {
				return null;
            }             
        }


		/// <summary>
		/// prm must supply three values in this order: the PrinterId, then two FileType values that
		/// are accepted alternatively.
		/// </summary>
		internal async static Task<SharedClasses.Model.PrinterFirmwareConfigXREF> GetPrinterConfigXrefAsyn(params object[] prm)
		{ 
			 return await SharedClasses.DataSources.DBManager.Instance.FindAsyncWithQuery< 
					PrinterFirmwareConfigXREF>("SELECT  * FROM PrinterFirmwareConfigXREF where PrinterId = ? and (FileType =? or FileType =?)", prm );
		}


		/// <summary>
		/// ps is written as given and this method does not set IsActive, so ps must already hold 1
		/// to end up as the active printer. An SQLiteException is ignored, and may leave every
		/// printer inactive after the reset.
		/// </summary>
		public async static Task UpdateSelectedPrinterAsync(PrinterSetup ps)
        {
            try
            {
                await ResetPrinterActiveStatusAsync();

                await SharedClasses.DataSources.DBManager.Instance.UpdateAsync<PrinterSetup>(ps);
            }
            catch (SQLiteException)
            {

            }
        }

        /// <summary>
        /// Clears all active flags, then copies the template's LabelTemplateId and LabelTypeId onto
        /// ps, marks it active and saves it. With a null ps the reset still happens, so no printer
        /// stays active.
        /// </summary>
        public static void UpdateLabelTemplate(PrinterSetup ps, LabelTemplate lt)
        {
            try
            {
                ResetPrinterActiveStatus();
                using (SQLiteConnection db = new SQLiteConnection(DBConnections.DbPath))
                {
                    if (ps != null)
                    {
                        ps.LabelTemplateId = lt.LabelTemplateId;
                        ps.LabelTypeId = lt.LabelTypeId;
                        ps.IsActive = 1;

                        db.Update(ps);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Async twin of UpdateLabelTemplate. It resets through SQL, then saves ps through
        /// DBManager.
        /// </summary>
        public async static Task UpdateLabelTemplateAsync(PrinterSetup ps, LabelTemplate lt)
        {
            try
            {
                await ResetPrinterActiveStatusAsync();
                if (ps != null)
                {
                    ps.LabelTemplateId = lt.LabelTemplateId;
                    ps.LabelTypeId = lt.LabelTypeId;
                    ps.IsActive = 1;

                    await SharedClasses.DataSources.DBManager.Instance.UpdateAsync<PrinterSetup>(ps);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Finds the stored config by MacAddress and copies only the fields the flags select.
        /// isFirmware wins over both other flags. Otherwise onlyFirmVer copies FirmwareVersion, and
        /// otherwise onlyConfig copies ConfigVersion. For example, isFirmware false with
        /// onlyFirmVer and onlyConfig both true copies FirmwareVersion only. With all flags false,
        /// the stored row is rewritten unchanged. When no row matches, pcs is saved whole and the
        /// flags are ignored. Returns DBManager's result, or 0 on an exception.
        /// </summary>
        internal async static Task<int> SaveOrUpdatePrinterConfigSetup(PrinterConfigSetup pcs, bool isFirmware, bool onlyFirmVer, bool onlyConfig)
        {
            try
            {
                PrinterConfigSetup pcsMac = await SharedClasses.DataSources.DBManager.Instance.
                                FindAsyncWithQuery<PrinterConfigSetup>("Select * from PrinterConfigSetup where MacAddress=?", pcs.MacAddress);

                if (pcsMac != null)
                {
                    if (isFirmware)
                    {
                        pcsMac.FirmwareVersion = pcs.FirmwareVersion;
                        pcsMac.PrinterFirmware = pcs.PrinterFirmware;
                    }
                    else if (onlyFirmVer)
                    {
                        pcsMac.FirmwareVersion = pcs.FirmwareVersion;
                    }
                    else if (onlyConfig)
                    {
                        pcsMac.ConfigVersion = pcs.ConfigVersion;
                    }

                    return await SharedClasses.DataSources.DBManager.Instance.UpdateAsync<PrinterConfigSetup>(pcsMac);
                }

                return await SharedClasses.DataSources.DBManager.Instance.SaveAsync<PrinterConfigSetup>(pcs);
            }
            catch
            {
                //ignore
            }

            return 0;
        }

        /// <summary>
        /// Returns FindAsyncWithQuery's result for the given MacAddress.
        /// </summary>
        internal async static Task<PrinterConfigSetup> GetPrinterConfigSetupByMac(string macAddress)
        {
            return await SharedClasses.DataSources.DBManager.Instance.
                     FindAsyncWithQuery<PrinterConfigSetup>("Select * from PrinterConfigSetup where MacAddress=?", macAddress);
        }
    }
}
