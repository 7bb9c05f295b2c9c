/*
 * Builds the app's dependency-injection container. A static constructor creates the service
 * collection. RegisterIocServices adds typed HTTP clients and singletons and then builds
 * ServiceProvider, which stays null until that call, so it must run before any GetService lookup.
 */
using System;
using System.Net;
using System.Net.Http;
using Microsoft.Extensions.DependencyInjection;
using Polly;
using Polly.Extensions.Http;
using SharedClasses.RestLayer;
using SharedClasses.Services;
using CalroLix.Interfaces;

namespace SharedClasses.Utilities
{
    public class IocServiceProvider
    {
        public static IServiceProvider ServiceProvider { get; private set; }

        private static readonly ServiceCollection _serviceCollections;

        static IocServiceProvider()
        {
            _serviceCollections = new ServiceCollection();
        }
        private static void RegisterRestServices()
        {
            // The location and login clients reuse handlers for 3 minutes and go through
            // GetRetryPolicy. That policy retries up to 3 times, waiting 5, 10 and then 15
            // seconds, on transient HTTP errors, status 511 or any exception. The download and
            // upload clients keep handlers for 10 minutes and have no retry.
            _serviceCollections.AddHttpClient<ILocationRestService, LocationRestService>().SetHandlerLifetime(TimeSpan.FromMinutes(3))
                .AddPolicyHandler(GetRetryPolicy());

            _serviceCollections.AddHttpClient<ILoginRestService, LoginRestService>().SetHandlerLifetime(TimeSpan.FromMinutes(3))
                .AddPolicyHandler(GetRetryPolicy());

            _serviceCollections.AddHttpClient<IRestCall, RestCall>().SetHandlerLifetime(TimeSpan.FromMinutes(10));
            _serviceCollections.AddHttpClient<IUploadLogic, UploadRestService>().SetHandlerLifetime(TimeSpan.FromMinutes(10));
        }


        public static void RegisterIocServices()
        {
            RegisterRestServices();

            _serviceCollections.AddSingleton<AppSettingServices>();
            // The interface registration forwards to the concrete singleton, so resolving either
            // type yields the same instance.
            _serviceCollections.AddSingleton<IAppSettingServices>(a => a.GetRequiredService<AppSettingServices>());
            _serviceCollections.AddSingleton<MessagingService>();
            _serviceCollections.AddSingleton<IMessagingService>(a => a.GetRequiredService<MessagingService>());
            // Calling RegisterIocServices again would add every registration a second time and
            // replace ServiceProvider.
            ServiceProvider = _serviceCollections.BuildServiceProvider();

        }

        /// <summary>
        /// Gets the retry policy.
        /// </summary>
        /// <returns>The retry policy.</returns>
        private static IAsyncPolicy<HttpResponseMessage> GetRetryPolicy() => HttpPolicyExtensions
          .HandleTransientHttpError()
          .OrTransientHttpError()
          .OrResult(msg => msg.StatusCode == HttpStatusCode.NetworkAuthenticationRequired)
          .Or<Exception>()
          .OrInner<Exception>(e => e.InnerException.GetType().Equals(typeof(ObjectDisposedException)))
          .WaitAndRetryAsync(3, retryAttempt => TimeSpan.FromSeconds(retryAttempt * 5));
    }
}
