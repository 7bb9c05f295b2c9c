namespace SharedClasses.Services
{
    using System;
    using System.Threading.Tasks;
    using CalroLix.Interfaces;
    using CalroLix.DataSources;
    using Xamarin.Essentials;
    using SharedClasses.Utilities;

    /// <summary>
    /// Device specific services.
    /// </summary>
    public class AppSettingServices : IAppSettingServices
    {
        /// <summary>
        /// Lazy so the data source is built only the first time settings are checked.
        /// </summary>
        private readonly Lazy<LocationDataSource> _locationdataSource;

        /// <summary>
        /// Initializes a new instance of the <see cref="AppSettingServices"/> class.
        /// </summary>
        public AppSettingServices()
        {
            _locationdataSource = new Lazy<LocationDataSource>(() => new LocationDataSource());
        }

        /// <summary>
        /// To get all App Settings.
        /// </summary>
        /// <returns>True or false.</returns>
        public async Task<bool> GetAppSettings()
        {
            // The && short-circuits, so with no internet the server is never called and the result
            // is false; a null reply from ValidateLocationCode would throw here.
            return Connectivity.NetworkAccess == NetworkAccess.Internet && (await _locationdataSource.Value.ValidateLocationCode(AppSettings.LocationCode)).HttpStatusCode == 200;
        }
    }
}
