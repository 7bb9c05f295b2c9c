/*
 * Returns the Settings record from DBManager's GetTableData, using the shared instance captured
 * once in the constructor.
 */
using SharedClasses.Model;


namespace SharedClasses.DataSources
{
    public class SettingsDataSource
    {
        private readonly DBManager dBManager;
        public SettingsDataSource()
        {
            dBManager = DBManager.Instance;

        }

        public Settings GetSettings()
        {
            return dBManager.GetTableData<Settings>();
        }
    }
}
