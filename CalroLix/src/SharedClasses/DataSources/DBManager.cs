/*
 * Wraps access to the SQLite file at DBConnections.DbPath behind one lazily created instance.
 * Synchronous reads open and dispose a fresh SQLiteConnection per call while holding a static
 * lock, so at most one of them runs at a time. Asynchronous methods create a SQLiteAsyncConnection
 * per call, and all but ExecuteScalarAsync wait on a semaphore of their own. Failures mostly come
 * back as return values rather than exceptions: an empty list, zero, null, default or the sentinel
 * -999, depending on the method. CreateAllTable, reached through InitializedDB, creates the tables
 * the other methods read and write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CalroLix.DataSources;
using SharedClasses.Model;
using SharedClasses.Utilities;
using SQLite;

namespace SharedClasses.DataSources
{
    public sealed class DBManager
    {

        /// <summary>
        /// ExecutionAndPublication lets only one thread run the factory, so concurrent first reads
        /// of Instance still get a single DBManager.
        /// </summary>
        private static readonly Lazy<DBManager> instance =
           new Lazy<DBManager>(() => new DBManager(), LazyThreadSafetyMode.ExecutionAndPublication);
        /// <summary>
        /// Static and shared by GetAllTableData, GetTableData and GetDataByQuery; it does not gate
        /// the async methods, which use the semaphores below.
        /// </summary>
        private static readonly object objLock = new object();

        #region Semaphores

        /// <summary>
        /// Each async operation has its own gate, so two different kinds of operation can still run
        /// at the same time. sqlite-net hands every SQLiteAsyncConnection on the same path one pooled
        /// connection, so none of them closes it: a close would cut off the operations still using it.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(initialCount: 1, maxCount: 1);
        private readonly SemaphoreSlim _semaphoreSlimTbl = new SemaphoreSlim(initialCount: 1, maxCount: 1);
        private readonly SemaphoreSlim _semaphoreSlimSbAll = new SemaphoreSlim(initialCount: 1, maxCount: 1);
        private readonly SemaphoreSlim _semaphoreSlimSbDrop = new SemaphoreSlim(initialCount: 1, maxCount: 1);
        private readonly SemaphoreSlim _semaphoreSlimUpd = new SemaphoreSlim(initialCount: 1, maxCount: 1);
        private readonly SemaphoreSlim _semaphoreSlimSb = new SemaphoreSlim(initialCount: 1, maxCount: 1);
        private readonly SemaphoreSlim _semaphoreTblInfo = new SemaphoreSlim(initialCount: 1, maxCount: 1);
        private readonly SemaphoreSlim _semaphoreExecute = new SemaphoreSlim(initialCount: 1, maxCount: 1);
        private readonly SemaphoreSlim _semaphoreSlimUpdAll = new SemaphoreSlim(initialCount: 1, maxCount: 1);

        /// <summary>
        /// Gate for FindAsyncWithQuery; ExecuteScalarAsync takes no gate at all.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreFndQuery = new SemaphoreSlim(initialCount: 1, maxCount: 1);

        #endregion

        public static DBManager Instance => instance.Value;

        private DBManager() { }
        /// <summary>
        /// Catches only SQLiteException and writes its message to the console, so a failure partway
        /// leaves the remaining tables uncreated without the caller hearing of it.
        /// </summary>
        public void InitializedDB()
        {
            try
            {
                CreateAllTable();
            }
            catch (SQLiteException ex)
            {

                Console.WriteLine(ex.Message);
            }
        }

        private void CreateAllTable()
        {
            // CreateTable leaves an existing table and its rows in place, so running this on every
            // start does not clear stored data.
            using (SQLiteConnection connection = new SQLiteConnection(DBConnections.DbPath))
            {
                _ = connection.CreateTable<UserLogin>();
                _ = connection.CreateTable<UserInfo>();
                _ = connection.CreateTable<Category>();
                _ = connection.CreateTable<FoodItem>();
                _ = connection.CreateTable<FoodItemList>();
                _ = connection.CreateTable<Batch>();
                _ = connection.CreateTable<BatchItem>();
                _ = connection.CreateTable<MediaTypes>();
                _ = connection.CreateTable<LabelHistory>();
                _ = connection.CreateTable<LabelElement>();
                _ = connection.CreateTable<LabelTemplate>();
                _ = connection.CreateTable<LabelType>();
                _ = connection.CreateTable<FoodItemGNG>();
                _ = connection.CreateTable<FoodItemPrep>();
                _ = connection.CreateTable<FoodItemNutrition>();
                _ = connection.CreateTable<AccountLocation>();
                _ = connection.CreateTable<Printers>();
                _ = connection.CreateTable<PrinterXref>();
                _ = connection.CreateTable<ShiftSchedule>();
                _ = connection.CreateTable<ShiftScheduleItem>();
                _ = connection.CreateTable<ReleaseNotes>();
                _ = connection.CreateTable<PrinterSetup>();
                _ = connection.CreateTable<IconListItem>();
                _ = connection.CreateTable<Settings>();
                _ = connection.CreateTable<DatabaseVersion>();
                _ = connection.CreateTable<PrinterFirmwareConfigXREF>();
                _ = connection.CreateTable<PrinterConfigSetup>();

            }
        }

        
        public List<T> GetAllTableData<T>() where T : new()
        {
            // Starts as an empty list so a SQLiteException yields an empty result rather than
            // null; other exception types propagate to the caller.
            List<T> data = new List<T>();
            try
            {
                lock (objLock)
                {
                    using SQLiteConnection connection = new SQLiteConnection(DBConnections.DbPath);
                    data = connection.Table<T>().ToList();
                }
            }
            catch (SQLiteException ex)
            {

                Console.WriteLine(ex.Message);
            }
            return data;
        }

        public T GetTableData<T>() where T : new()
        {
            // On SQLiteException the caller receives this fresh new T(); when the table is empty,
            // FirstOrDefault returns default(T) instead, which is null for a class.
            T data = new T();
            try
            {
                lock (objLock)
                {
                    using SQLiteConnection connection = new SQLiteConnection(DBConnections.DbPath);
                    data = connection.Table<T>().FirstOrDefault();
                }
            }
            catch (SQLiteException ex)
            {

                Console.WriteLine(ex.Message);
            }
            return data;
        }

        public List<T> GetDataByQuery<T>(string query) where T : new()
        {
            List<T> data = new List<T>();
            try
            {
                lock (objLock)
                {
                    using SQLiteConnection connection = new SQLiteConnection(DBConnections.DbPath);
                    // The query text runs as given, with no parameters, so any quoting has to be
                    // applied by the caller beforehand, as AboutDataSource does for location
                    // codes.
                    data = connection.Query<T>(query);
                }
            }
            catch (SQLiteException ex)
            {

                Console.WriteLine(ex.Message);
            }
            return data;
        }

        public string GetTableName<T>()
        {
            try
            {
                // Reads sqlite-net's TableAttribute, searching base types too; a type without it
                // yields null rather than its class name.
                var attribute = typeof(T).GetCustomAttributes(typeof(TableAttribute), true)?.FirstOrDefault() as TableAttribute;
                if (attribute != null)
                    return attribute.Name;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return null;
        }

        #region Async Functions
        public async Task<List<T>> GetDataByQueryAsync<T>(string query) where T : new()
        {
            var result = new List<T>();
            // The wait comes before the try so the finally only releases a semaphore this call
            // actually took; a second caller of this method waits here until the first finishes.
            await _semaphoreSlim.WaitAsync();
            SQLiteAsyncConnection connection = new SQLiteAsyncConnection(databasePath: DBConnections.DbPath);
            try
            {
                // ConfigureAwait(false) resumes off the caller's captured context, so the release
                // and return do not need the UI thread.
                result = await connection.QueryAsync<T>(query).ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (SQLiteException ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                _semaphoreSlim.Release();
            }
            return result;
        }

        public async Task<List<T>> GetAllTableDataAsync<T>() where T : new()
        {
            var result = new List<T>();
            await _semaphoreSlimTbl.WaitAsync();
            SQLiteAsyncConnection connection = new SQLiteAsyncConnection(databasePath: DBConnections.DbPath);
            try
            {
                // On SQLiteException the empty list from above is returned, so callers such as
                // MigratePrinterType see no rows rather than null.
                result = await connection.Table<T>().ToListAsync();
            }
            catch (SQLiteException ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                _semaphoreSlimTbl.Release();
            }
            return result;
        }

        public async Task<int> SaveAllAsync<T>(List<T> data)
        {
            await _semaphoreSlimSbAll.WaitAsync();
            int resultCount = 0;
            SQLiteAsyncConnection connection = new SQLiteAsyncConnection(databasePath: DBConnections.DbPath);
            try
            {
                // A failed insert returns 0.
                resultCount = await connection.InsertAllAsync(data);
            }
            catch (SQLiteException)
            {
            }
            finally
            {
                _semaphoreSlimSbAll.Release();
            }
            return resultCount;
        }

        /// <summary>
        /// Drops and recreates the table for TBL, so every stored row is discarded and the schema
        /// matches the current class; any exception is swallowed and the caller cannot tell whether
        /// either step ran.
        /// </summary>
        public async Task DropCreateTableOneByOneAsync<TBL>() where TBL : new()
        {
            await _semaphoreSlimSbDrop.WaitAsync();
            SQLiteAsyncConnection connection = new SQLiteAsyncConnection(databasePath: DBConnections.DbPath);
            try
            {
                _ = await connection.DropTableAsync<TBL>();
                _ = await connection.CreateTableAsync<TBL>();
            }
            catch (Exception)
            {
            }
            finally
            {
                _semaphoreSlimSbDrop.Release();
            }
        }

        public async Task<int> UpdateAsync<T>(T data)
        {
            await _semaphoreSlimUpd.WaitAsync();
            // Each call keeps its own count, so a caught failure reports zero rows changed and a
            // concurrent call of another kind cannot overwrite it.
            int resultCount = 0;
            SQLiteAsyncConnection connection = new SQLiteAsyncConnection(databasePath: DBConnections.DbPath);
            try
            {
                resultCount = await connection.UpdateAsync(data);
            }
            catch (SQLiteException)
            {
            }
            finally
            {
                _semaphoreSlimUpd.Release();
            }
            return resultCount;
        }

        public async Task<int> UpdateAllDataAsync<T>(List<T> data)
        {
            await _semaphoreSlimUpdAll.WaitAsync();
            int resultCount = 0;
            SQLiteAsyncConnection connection = new SQLiteAsyncConnection(databasePath: DBConnections.DbPath);
            try
            {
                // UpdateAllAsync updates each item by its primary key and returns the number of
                // rows changed; MigratePrinterType treats a result above zero as success.
                resultCount = await connection.UpdateAllAsync(data);
            }
            catch (SQLiteException)
            {
            }
            finally
            {
                _semaphoreSlimUpdAll.Release();
            }
            return resultCount;
        }

        public async Task<int> SaveAsync<T>(T data)
        {
            await _semaphoreSlimSb.WaitAsync();
            int resultCount = 0;
            SQLiteAsyncConnection connection = new SQLiteAsyncConnection(databasePath: DBConnections.DbPath);
            try
            {
                // InsertAsync returns the number of rows added, normally 1; a caught
                // SQLiteException leaves 0.
                resultCount = await connection.InsertAsync(data);
            }
            catch (SQLiteException)
            {
            }
            finally
            {
                _semaphoreSlimSb.Release();
            }
            return resultCount;
        }

        public async Task<List<SQLiteConnection.ColumnInfo>> GetTableInfoAsync(string tableName)
        {
            // Stays null only when SQLite throws; DatabaseMigration checks for null before
            // searching the column list.
            List<SQLiteConnection.ColumnInfo> tabInfo = null;
            await _semaphoreTblInfo.WaitAsync();
            SQLiteAsyncConnection connection = new SQLiteAsyncConnection(databasePath: DBConnections.DbPath);
            try
            {
                tabInfo = await connection.GetTableInfoAsync(tableName);
            }
            catch (SQLiteException)
            {
            }
            finally
            {
                _semaphoreTblInfo.Release();
            }
            return tabInfo;
        }

        public async Task<int> ExecuteAsync(string query, params object[] args)
        {
            await _semaphoreExecute.WaitAsync();
            SQLiteAsyncConnection connection = new SQLiteAsyncConnection(databasePath: DBConnections.DbPath);
            try
            {
                return await connection.ExecuteAsync(query, args);
            }
            catch (SQLiteException)
            {
                // -999 sets a SQLiteException apart from a genuine count of zero; Migrate7To8
                // skips its version update only on this value, and LabelHistoryDelete passes it
                // on.
                return -999;
            }
            finally
            {
                _semaphoreExecute.Release();
            }
        }

        public async Task<int> ExecuteScalarAsync(string query)
        {
            // No semaphore is taken here, so calls such as GetSyncCount can run alongside any
            // other operation on the pooled connection.
            SQLiteAsyncConnection connection = new SQLiteAsyncConnection(databasePath: DBConnections.DbPath);
            try
            {
                // ExecuteScalarAsync<int> reads the first column of the first row, such as the
                // count(*) from GetSyncCount.
                return await connection.ExecuteScalarAsync<int>(query);
            }
            catch (SQLiteException)
            {
                return -999;
            }
        }

        internal async Task<T> FindAsyncWithQuery<T>(string v, params object[] arg) where T : new()
        {
            await _semaphoreFndQuery.WaitAsync();
            SQLiteAsyncConnection connection = new SQLiteAsyncConnection(databasePath: DBConnections.DbPath);
            try
            {
                // FindWithQueryAsync returns the first matching row or default; v is the SQL text
                // and arg fills its ? placeholders in order.
                return await connection.FindWithQueryAsync<T>(v, arg);
            }
            catch (SQLiteException)
            {
            }
            finally
            {
                _semaphoreFndQuery.Release();
            }
            // Reached only after a caught SQLiteException, giving default(T).
            return default;
        }
        #endregion
    }
}
