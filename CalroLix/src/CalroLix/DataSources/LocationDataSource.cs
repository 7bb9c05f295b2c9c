/*
 * Reads and writes AccountLocation rows in the local SQLite database and checks a location code
 * against a REST service. Each query method is static and opens its own short-lived connection,
 * either on a path passed in or on DBConnections.DbPath. ValidateLocationCode is the only instance
 * method: on a successful check it keeps the returned settings in memory, saves them to the
 * database, and then broadcasts AppSettingsSaved.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using SQLite;
using SharedClasses;
using CalroLix.Interfaces;
using SharedClasses.Utilities;
using SharedClasses.ViewModel;

namespace CalroLix.DataSources
{
	public class LocationDataSource
    {
		string dbPath = DBConnections.DbPath;
		public LocationDataSource ()
		{
		}

		/// <summary>
		/// Returns what sqlite-net Insert reports, which is the number of rows added (1 on success)
		/// rather than a key.
		/// </summary>
		public  static  int AddLocation(AccountLocation location, string dbPath)
		{
            using var conn = new SQLiteConnection(dbPath, true);
            var returnId = conn.Insert(location);

			conn.Close();
			return returnId;
		}
		
		/// <summary>
		/// GetTableInfo returns an empty column list when the table doesn't exist yet, so a fresh
		/// database gives null instead of a query error; otherwise the first row, or null if there
		/// are no rows.
		/// </summary>
		public static AccountLocation GetLocation()
		{
            using(var conn = new SQLiteConnection(DBConnections.DbPath, true))
            {
                if (conn.GetTableInfo("AccountLocation").Any())
                {
                    return conn.Table<AccountLocation>().FirstOrDefault();
                }
             
                return null;
                
            }
            
		}
		
		/// <summary>
		/// A missing table and a failed query both give null, while an existing but empty table
		/// gives an empty list, so callers must handle both.
		/// </summary>
		public static List<AccountLocation> GetAllLocations(string dbPath)
		{
            var conn = new SQLiteConnection(dbPath, true);
            try
            {
                if (conn.GetTableInfo("AccountLocation").Any())
                {
                    List<AccountLocation> locations =
                        conn.Table<AccountLocation>().ToList();
                    return locations;
                }
                return null;
            }
            catch (System.Exception)
            {
            }
            finally
            {
                conn.Close();
            }

			return null;
		}

		public static AccountLocation GetLocation(string locationCode)
		{
            var conn = new SQLiteConnection(DBConnections.DbPath, true);
			// Loads every row into memory and then filters, with an exact, case-sensitive match on
			// LocationCode; returns null if nothing matches.
			var location = conn.Table<AccountLocation>().ToList().Where(r => r.LocationCode == locationCode).FirstOrDefault();
			conn.Close();
			return location;
		}

        public async Task<SharedClasses.Location> ValidateLocationCode(string locationCode)
		{
            SharedClasses.Location lc = await IocServiceProvider.ServiceProvider.GetService<ILocationRestService>().ValidateLocationCode(locationCode).ConfigureAwait(false);
            // A null response or any status other than 200 leaves AppSettings untouched, and the
            // response is still returned to the caller.
            if(lc?.HttpStatusCode == 200)
            {
                // Assigned before the null check, so a 200 response without settings clears the
                // in-memory settings.
                AppSettings.Settings = lc.Settings;
                if(lc.Settings != null)
                {
                    // The message is sent only when SaveAsync reports more than zero rows written.
                    if(await SharedClasses.DataSources.DBManager.Instance.SaveAsync<SharedClasses.Model.Settings>(lc.Settings) > 0)
                    {
                        IocServiceProvider.ServiceProvider.GetService<IMessagingService>()?.SendMessage?.Invoke(MobileMessages.AppSettingsSaved, null);
                    }
                    
                }
            }
            return lc;
        }
	}
}
