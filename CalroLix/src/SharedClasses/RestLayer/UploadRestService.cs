/*
 * Uploads label history rows as JSON to the upload endpoint and turns the reply into a RestResult.
 * The constructor sets a 40-second timeout on the injected client. When RetryAction is invoked, it
 * passes the retry delay to whoever subscribed to SpecialHandler.
 */
using Newtonsoft.Json;
using CalroLix.Interfaces;
using Polly;
using SharedClasses.Model;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace SharedClasses.RestLayer
{

    public class UploadRestService : BaseRestService, IUploadLogic
    {
        private readonly HttpClient _httpClient;
        private readonly IAsyncPolicy<HttpResponseMessage> executionPolicy;
        public UploadRestService(HttpClient httpClient)
        {
            _httpClient = httpClient;
            // HttpClient throws if Timeout is changed after it has started sending requests, so
            // the injected client must be unused at this point.
            _httpClient.Timeout = TimeSpan.FromSeconds(40);
            executionPolicy = AddExecutionPolicy();
        }

        public EventHandler SpecialHandler { get; set; }

        protected override void RetryAction(DelegateResult<HttpResponseMessage> arg1, TimeSpan arg2)
        {        
            // TimeSpan.Seconds is only the seconds part (0–59), so a 90-second delay reports 30.
            // It is boxed as the sender, with null args.
            SpecialHandler?.Invoke(arg2.Seconds, null);            
        }

        public async Task<RestResult> UploadLabelData(List<LabelHistory> rows2Upload)
        {
            try
            {
                // Blanking happens on copies, so the caller's rows keep their LabelImage and
                // LabelData if ShallowCopy returns new objects.
                var tempRows = rows2Upload.ConvertAll(ll => ll.ShallowCopy());
                tempRows.ForEach(l =>
                {
                    l.LabelImage = string.Empty;
                    l.LabelData = string.Empty;
                });
                UploadSyncFormat syncData = new UploadSyncFormat()
                {
                    LabelPrintData = tempRows
                };
                // This changes the client's default headers, so every later request on this client
                // uses this Authorization value.
                _httpClient.DefaultRequestHeaders.Authorization = base.DefaultRequestHeader();
                HttpRequestMessage payload = new HttpRequestMessage()
                {
                    RequestUri = new Uri(WebServices.UploadUrl),
                    Method = System.Net.Http.HttpMethod.Post,
                    Content = new StringContent(JsonConvert.SerializeObject(syncData), Encoding.UTF8, "application/json")
                };

                var response = await _httpClient.SendAsync(payload).ConfigureAwait(false);
                // Only 200 is deserialized and 401 gets a built result. Any other status, and any
                // exception after its message is written to the console, returns null.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    return await DeserializeToObject<RestResult>(response.Content).ConfigureAwait(false);
                }
                if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    // A 401 yields HttpStatusCode 401, StatusCode "Unauthorized" and the server's
                    // reason phrase.
                    return new RestResult()
                    {
                        HttpStatusCode = 401,
                        Message = response.ReasonPhrase,
                        StatusCode = System.Net.HttpStatusCode.Unauthorized.ToString()
                    };
                }
            }
            catch (Exception x)
            {
                Console.WriteLine(x.Message);
            }
            return null;
        }
    }
}
