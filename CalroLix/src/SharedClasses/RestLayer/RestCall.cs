namespace SharedClasses.RestLayer
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;
    using Polly;
    using Polly.Retry;
    using CalroLix.Interfaces;
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Net.NetworkInformation;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using SharedClasses.Utilities;
    using SharedClasses.Model;

    /// <summary>
    /// Rest call.
    /// </summary>
    public class RestCall : BaseRestService, IRestCall
    {
        private readonly HttpClient _httpClient;
        private readonly IAsyncPolicy<HttpResponseMessage> executionPolicy;

        /// <summary>
        /// One request object is shared by every call on this instance; GetWebServiceData only
        /// changes its URI, and the GET itself goes through the HttpClient.
        /// </summary>
        private readonly HttpRequestMessage request = new HttpRequestMessage { Method = System.Net.Http.HttpMethod.Get };

        /// <summary>
        /// Initializes a new instance of the <see cref="RestCall"/> class.
        /// </summary>
        /// <param name="httpClient">This will inject the HttpClient instance from dependency injection.</param>
        public RestCall(HttpClient httpClient)
        {
            _httpClient = httpClient;
            // The client itself never times out: a client's Timeout cannot change after its first
            // request, so each call sets its own limit instead (40 s for data, 80 s for files).
            _httpClient.Timeout = Timeout.InfiniteTimeSpan;
            executionPolicy = AddExecutionPolicy();
            request.Headers.Add("Accept", "application/json");
        }

        /// <summary>
        /// Gets or sets event handler for retry count.
        /// </summary>
        public EventHandler SpecialHandler { get; set; }

        /// <summary>
        /// Get call.
        /// </summary>
        /// <typeparam name="T">Generic type.</typeparam>
        /// <param name="url">Request url.</param>
        /// <param name="accessToken">Authentication token.</param>
        /// <returns>Http response.</returns>
        public async Task<T> GetWebServiceData<T>(string url, string accessToken) where T : new()
        {
            try
            {
                // The bearer token is read from the current session on every call. With no session
                // the header value is null.
                _httpClient.DefaultRequestHeaders.Authorization = DefaultRequestHeader();

                request.RequestUri = new Uri(url);

                // GetAsync uses the client's default headers, so the Accept header on the shared
                // request is not sent.
                var response = await executionPolicy.ExecuteAsync(async () => await _httpClient.GetAsync(url, new CancellationTokenSource(TimeSpan.FromSeconds(40)).Token).ConfigureAwait(false));

                // The 401 branch does not check for null, so a null response would throw and the
                // catch would return default.
                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {
                    return await this.DeserializeToObject<T>(response.Content).ConfigureAwait(false);
                }
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    // Only types that derive from RestResult get the 401 details; any other type
                    // comes back as a fresh empty instance.
                    var result = new T();

                    if (result is RestResult restResult)
                    {
                        restResult.HttpStatusCode = 401;
                        restResult.Message = response.ReasonPhrase;
                        restResult.StatusCode = HttpStatusCode.Unauthorized.ToString();
                    }

                    return result;
                }
            }
            catch (HttpRequestException ht)
            {
                Console.WriteLine(ht);
            }
            catch (Exception)
            {
            }

            // Returns null for reference types after an exception or any status other than 200 or
            // 401.
            return default;
        }

        /// <summary>
        /// Helps to Access actions on Retry.
        /// </summary>
        /// <param name="arg1">This will contain Response due to retry.</param>
        /// <param name="arg2">This will contain the wait duration before the next retry.</param>
        protected override void RetryAction(DelegateResult<HttpResponseMessage> arg1, TimeSpan arg2) => SpecialHandler?.Invoke(arg2.Seconds, null);

        /// <summary>
        /// Http file download.
        /// </summary>
        /// <param name="url">Request url.</param> .
        /// <returns>Http response.</returns>
        public async Task<byte[]> DownloadFileAsync(string url)
        {
            try
            {
                var response = await executionPolicy.ExecuteAsync(async () => await _httpClient.GetAsync(url, new CancellationTokenSource(TimeSpan.FromSeconds(80)).Token).ConfigureAwait(false));

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    return await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
            }

            return null;
        }
    }

    public class LocationRestService : BaseRestService, ILocationRestService
    {
        private readonly HttpClient _httpClient;

        private WebServices ws;

        /// <summary>
        /// Location Login service.
        /// </summary>
        /// <param name="httpClient">injecting httpclient instance.</param>
        public LocationRestService(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<Location> ValidateLocationCode(string locationCode)
        {
            // Created on first use and kept for later calls.
            if (ws == null) { ws = new WebServices(); }
            HttpRequestMessage request = null;
            try
            {
                // HttpClient sends a request message only once, so each attempt builds its own.
                var response = await AddExecutionPolicy().ExecuteAsync(async () =>
                {
                    request?.Dispose();
                    request = new HttpRequestMessage
                    {
                        RequestUri = new Uri(ws.ValidateLocationCode + locationCode),
                        Method = HttpMethod.Get
                    };

                    request.Headers.Add("Accept", "application/json");
                    return await _httpClient.SendAsync(request).ConfigureAwait(false);
                });//add retry execution policy to the current request.

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    return await this.DeserializeToObject<Location>(response.Content).ConfigureAwait(false);
                }
                else if (response.StatusCode == HttpStatusCode.NoContent)
                {
                    // 204 is returned as a Location with only HttpStatusCode set, so callers can
                    // tell it apart from a network failure, which returns null.
                    return new Location { HttpStatusCode = 204 };
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return null;
            }
            finally
            {
                request?.Dispose();
            }

            return null;
        }
    }

    public class BaseRestService
    {
        private readonly StringBuilder sb;

        public BaseRestService()
        {
            sb = new StringBuilder();
        }

        internal async Task<T> DeserializeToObject<T>(HttpContent content)
        {
            // The builder is reused across calls, so concurrent deserialization on one instance
            // can mix contents.
            sb.Clear();
            sb.Append(await content.ReadAsStringAsync().ConfigureAwait(true));
            // Null JSON values leave the target's defaults unchanged instead of overwriting them.
            return JsonConvert.DeserializeObject<T>(sb.ToString(), new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        internal AuthenticationHeaderValue DefaultRequestHeader()
        {
            return new AuthenticationHeaderValue("Bearer", AppSettings.UserSession?.AccessToken);
        }

        protected IAsyncPolicy<HttpResponseMessage> AddExecutionPolicy()
        {
            //Pause for five seconds for each retry for 3 retries.
            IAsyncPolicy<HttpResponseMessage> policy = Policy.Handle<HttpRequestException>()//Retry if there is no network connection to the server
                .OrResult<HttpResponseMessage>(msg => msg.StatusCode == HttpStatusCode.NetworkAuthenticationRequired)//Retry to get token if expired
                .Or<Exception>()
                .OrInner<Exception>(e => e.InnerException.GetType().Equals(typeof(ObjectDisposedException)))
                .WaitAndRetryAsync(3,
                    retryAttempt => TimeSpan.FromSeconds(retryAttempt * 5), //Pause 5 seconds if first retry attempt, 10 seconds if second, 15 seconds if third.
                    onRetry: (exception, calculatedWaitDuration) => RetryAction(exception, calculatedWaitDuration));

            return policy;
        }

        /// <summary>
        /// Subclasses override this to observe each retry; the base does nothing.
        /// </summary>
        protected virtual void RetryAction(DelegateResult<HttpResponseMessage> arg1, TimeSpan arg2)
        {
        }
    }

    public class LoginRestService : BaseRestService, ILoginRestService
    {
        private readonly HttpClient _httpClient;

        private WebServices ws;

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginRestService"/> class.
        /// </summary>
        /// <param name="httpClient">injecting httpclient instance.</param>
        public LoginRestService(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<User> ExecuteLogin(AuthUser user)
        {
            if (ws == null) { ws = new WebServices(); }

            HttpRequestMessage request = null;
            try
            {
                // Same policy as above, with a new request for each attempt. Exceptions are not
                // caught here and reach the caller after the retries.
                var response = await AddExecutionPolicy().ExecuteAsync(async () =>
                {
                    request?.Dispose();
                    request = new HttpRequestMessage
                    {

                        RequestUri = new Uri(ws.TokenUrl),
                        Method = HttpMethod.Post,
                        Content = new StringContent(JsonConvert.SerializeObject(user), Encoding.UTF8, "application/json")
                    };
                    return await _httpClient.SendAsync(request);
                });

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    return await this.DeserializeToObject<User>(response.Content);
                }
            }
            finally
            {
                request?.Dispose();
            }
            // Any status other than 200 gives null, so callers cannot tell a rejected login from a
            // server error.
            return null;
        }
    }
}
