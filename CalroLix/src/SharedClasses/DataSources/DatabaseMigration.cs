/*
 * Brings the schema and stored data of an existing database up to latestVersion and records
 * progress in the DatabaseVersion row with Key 1. InitializeOrMigrate reads that row, then runs
 * the steps in versions on a background task, starting from the stored version and moving upward.
 * Each step updates the shared databaseVersion field when it succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CalroLix.DataSources;
using SharedClasses.Model;
using SharedClasses.Utilities;

namespace SharedClasses.DataSources
{
    public class DatabaseMigration
    {
        private static readonly Lazy<DatabaseMigration> instance =
        new Lazy<DatabaseMigration>(() => new DatabaseMigration(), LazyThreadSafetyMode.ExecutionAndPublication);

        public static DatabaseMigration Instance => instance.Value;

        private readonly int latestVersion = 2;
        private int oldDbVersion;
        private DatabaseVersion databaseVersion;

        private DatabaseMigration()
        {
        }

        /// <summary>
        /// Index v holds the step that moves the database from version v to v+1, so the array
        /// length has to equal latestVersion: a stored 0 runs both steps, a stored 1 runs only
        /// MigratePrinterType.
        /// </summary>
        private Func<Task>[] versions = new Func<Task>[]
        {
            () => Instance.Migrate7To8(),
            () => Instance.MigratePrinterType()
        };

        /// <summary>
        /// Being async void, this cannot be awaited and its exceptions never reach the caller; the
        /// migration loop it starts is also left unawaited.
        /// </summary>
        internal async void InitializeOrMigrate()
        {
            try
            {
                databaseVersion = DBManager.Instance.GetAllTableData<DatabaseVersion>().FirstOrDefault(x => x.Key == 1);
                if (databaseVersion == null)
                {
                    // With no version row, the database is treated as new and stamped at
                    // latestVersion without running any step.
                    databaseVersion = new DatabaseVersion { Key = 1, Version = latestVersion };
                    _ = await DBManager.Instance.SaveAsync(databaseVersion);
                    return;
                }

                oldDbVersion = databaseVersion == null ? 0 : databaseVersion.Version;
                // Steps run in order on a background task, each awaited before the next starts.
                if (oldDbVersion < latestVersion)
                    _ = Task.Run(async () =>
                    {
                        for (int v = oldDbVersion; v < latestVersion; v++)
                        {
                            await versions[v].Invoke();
                        }
                    });
            }
            catch (Exception)
            {

            }
        }

        async Task Migrate7To8()
        {
            try
            {
                int cnt = 0;
                // The table name comes from the class name UserInfo; a null column list, from a
                // SQLite error, skips the ALTER yet leaves cnt at 0, so the version still
                // advances.
                List<SQLite.SQLiteConnection.ColumnInfo> columns = await DBManager.Instance.GetTableInfoAsync(typeof(UserInfo).Name);
                if (columns != null)
                {
                    if (!columns.Any(dc => dc.Name.Equals("Modified")))
                    {
                        cnt = await DBManager.Instance.ExecuteAsync("ALTER TABLE UserInfo Add Modified DateTime");
                    }
                }

                // Any result other than -999, including zero when nothing had to change, counts as
                // success and marks version 1, the version this step moves to.
                if (cnt != -999)
                {
                    if (databaseVersion == null)
                    {
                        databaseVersion = new DatabaseVersion { Key = 1, Version = latestVersion };
                        _ = await DBManager.Instance.SaveAsync(databaseVersion);
                        return;
                    }

                    databaseVersion.Version = 1;
                    _ = await DBManager.Instance.UpdateAsync(databaseVersion);
                }
            }
            catch (Exception)
            {
            }
        }

        async Task MigratePrinterType()
        {
            try
            {
                List<PrinterSetup> printers = await DBManager.Instance.GetAllTableDataAsync<PrinterSetup>();
                // An empty PrinterSetup table returns here without raising the version, so this
                // step runs again on the next start.
                if (!printers.Any())
                    return;

                printers.ForEach(p => p.PrinterType = p.GetPrinterType());
                int updRes = await DBManager.Instance.UpdateAllDataAsync<PrinterSetup>(printers);

                // The version is raised only when at least one printer row was actually updated.
                if (updRes > 0)
                {
                    databaseVersion.Version = latestVersion;
                    _ = await DBManager.Instance.UpdateAsync(databaseVersion);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
