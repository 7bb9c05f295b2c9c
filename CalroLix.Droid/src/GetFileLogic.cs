using Android.Content;
using Newtonsoft.Json;
using CalroLix.Interfaces;
using SharedClasses;
using System;
using System.IO;

[assembly: Xamarin.Forms.Dependency(typeof(CalroLix.Droid.GetFileLogic))]

namespace CalroLix.Droid
{
    public class GetFileLogic : IGetFileLogic
    {
        Context context = MainActivity.GetInstance();
        private readonly string _filepath = Android.OS.Environment.ExternalStorageDirectory?.AbsolutePath + "/Flex Help/nfo.json";

        /// <summary>
        /// Returns null when the file is missing, unreadable or not valid JSON, since every
        /// exception is caught and dropped.
        /// </summary>
        public AccountLocation ImportData()
        {
            try
            {
                return JsonConvert.DeserializeObject<AccountLocation>(File.ReadAllText(_filepath));
            }
            catch (Exception)
            {
            }

            return null;
        }

        public string DeleteFile()
        {
            try
            {
                // Deleting a missing file is not an error here; only an actual delete returns a
                // message, and every other path returns an empty string.
                if (File.Exists(_filepath))
                {
                    File.Delete(_filepath);
                    return "File Deleted.";
                }
            }
            catch (Exception)
            {

            }

            return string.Empty;

        }
    }
}
