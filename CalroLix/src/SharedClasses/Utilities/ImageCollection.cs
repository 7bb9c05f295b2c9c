using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CalroLix.DataSources;
using CalroLix.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using SharedClasses.DataSources;
using SharedClasses.Model;

namespace SharedClasses.Utilities
{
    /// <summary>
    /// Keeps the synced icon and label type images in the app's data folder, downloading the
    /// ones that are not there yet.
    /// </summary>
    public class ImageCollection
    {
        public static string FolderPathIcon => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Icons");

        public static string FolderPathLabelTypes => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "LabelTypes");

        public async Task LabelTypesCheck()
        {
            var labelTypes = await DBManager.Instance.GetAllTableDataAsync<LabelType>().ConfigureAwait(false);
            foreach (var labelType in labelTypes.Where(l => !string.IsNullOrWhiteSpace(l.ImageUrl)))
            {
                await FetchMissing(FolderPathLabelTypes, Path.GetFileName(new Uri(labelType.ImageUrl).LocalPath), labelType.ImageUrl).ConfigureAwait(false);
            }
        }

        public async Task IconFolderCheck()
        {
            foreach (var icon in (IconDataSource.GetAllIcons() ?? new List<IconListItem>()).Where(i => !string.IsNullOrWhiteSpace(i.IconPath)))
            {
                await FetchMissing(FolderPathIcon, icon.IconName, icon.IconPath).ConfigureAwait(false);
            }
        }

        private static async Task FetchMissing(string folder, string fileName, string url)
        {
            var path = Path.Combine(folder, fileName);
            if (File.Exists(path)) return;
            var bytes = await IocServiceProvider.ServiceProvider.GetService<IRestCall>().DownloadFileAsync(url).ConfigureAwait(false);
            if (bytes == null) return;
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(path, bytes);
        }
    }
}
