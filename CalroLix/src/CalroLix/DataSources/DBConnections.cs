/*
 * Builds the path of the local SQLite database file that the data sources open. The path is worked
 * out again on each read of DbPath.
 */
using System;
using System.IO;
using Xamarin.Forms;

namespace CalroLix.DataSources
{
    public class DBConnections
    {
        public static string DbPath
        {
            get
            {
                string filename = "PNPFlex.db3";
                string path;

                // On iOS the file goes in the Library folder beside Documents; on other platforms
                // it sits directly in the MyDocuments folder.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    string docFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                    string libFolder = Path.Combine(docFolder, "..", "Library");
                    path = Path.Combine(libFolder, filename);
                }
                else
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), filename);
                }
                return path;
            }
        }
    }
}
