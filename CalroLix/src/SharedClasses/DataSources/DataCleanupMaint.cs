/*
 * Resets local data. DropWebServiceDataTables removes the tables filled from web service downloads
 * in one transaction and then blanks the stored prompt value. DropUserDataTable removes the login,
 * printer setup, user info and label history tables in a second transaction. ResetFlex runs both
 * in that order and then clears Xamarin.Essentials Preferences. Each method opens its own
 * connection to DBConnections.DbPath.
 */
using CalroLix.DataSources;
using CalroLix.Interfaces;
using SharedClasses.Model;
using SharedClasses.ViewModel;
using System;
using Xamarin.Essentials;

namespace SharedClasses.DataSources
{
    public class DataCleanupMaint : BaseViewModel
    {
        public DataCleanupMaint(INavService navService) : base(navService)
        {
        }

        /// <summary>
        /// One transaction covers every drop, so a failure part way rolls back the drops already
        /// done. sqlite-net drops with IF EXISTS, so a missing table is not an error.
        /// </summary>
        public static void DropWebServiceDataTables()
        {
            SQLite.SQLiteConnection conn = null;
            try
            {
                conn = new SQLite.SQLiteConnection(DBConnections.DbPath, true);
                conn.BeginTransaction();
                conn.DropTable<Batch>();
                conn.DropTable<BatchItem>();
                conn.DropTable<Category>();
                conn.DropTable<FoodItem>();
                conn.DropTable<FoodItemGNG>();
                conn.DropTable<FoodItemList>();
                conn.DropTable<FoodItemNutrition>();
                conn.DropTable<FoodItemPrep>();
                conn.DropTable<LabelElement>();
                conn.DropTable<LabelTemplate>();
                conn.DropTable<LabelType>();
                conn.DropTable<MediaTypes>();

                conn.DropTable<AccountLocation>();

                conn.DropTable<Printers>();
                conn.DropTable<PrinterXref>();
                conn.DropTable<ReleaseNotes>();
                conn.DropTable<ShiftSchedule>();
                conn.DropTable<ShiftScheduleItem>();

                conn.DropTable<IconListItem>();
                conn.DropTable<Settings>();

                // The prompt value is cleared only after the commit succeeds, through
                // UserInfoDataSource rather than through conn.
                conn.Commit();
                //DELETE PROMPT VALUES
                UserInfoDataSource.UpdateUserInfo(new UserInfo { Key = "PromptFieldContent", Value = "" });
            }
            catch (Exception ex)
            {
                // If the connection could not be opened, conn is null here and in finally, and
                // there is nothing to roll back or close.
                conn?.Rollback();
                // The new exception's message is the prefix joined directly to the original
                // message.
                throw new Exception("Deleting Webservice Data" + ex.Message);
            }
            finally
            {
                conn?.Close();
            }
        }

        public static void DropUserDataTable()
        {
            using (var conn = new SQLite.SQLiteConnection(DBConnections.DbPath, true))
            {
                try
                {
                    conn.BeginTransaction();
                    conn.DropTable<UserLogin>();
                    conn.DropTable<PrinterSetup>();
                    conn.DropTable<UserInfo>();
                    conn.DropTable<LabelHistory>();

                    conn.Commit();
                }
                catch (Exception ex)
                {
                    // The error ends here after the rollback and is not passed on, so the method
                    // returns normally either way.
                    conn.Rollback();
                }
            }
        }

        /// <summary>
        /// If the first drop throws, the user tables and Preferences are left as they were and the
        /// error is swallowed.
        /// </summary>
        public static void ResetFlex()
        {
            try
            {
                DropWebServiceDataTables();
                DropUserDataTable();
                Preferences.Clear();
            }
            catch (Exception ex)
            {
            }

        }
    }
}
