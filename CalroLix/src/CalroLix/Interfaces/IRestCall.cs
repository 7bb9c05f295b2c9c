/*
 * Contract for fetching data as a type T that has a parameterless constructor, given a URL and
 * access token. It also downloads a file as a byte array and exposes a settable SpecialHandler
 * delegate.
 */
using SharedClasses.Model;
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Http;
using Polly;
using Polly.CircuitBreaker;
using Polly.Extensions.Http;
using Polly.Retry;
using Polly.Wrap;
using System.Net.Http;
using System.Net.Http.Headers;
using SharedClasses;

namespace CalroLix.Interfaces
{
    public interface IRestCall
    {
        Task<T> GetWebServiceData<T>(string url, string accessToken) where T : new();
        Task<byte[]> DownloadFileAsync(string url);
        EventHandler SpecialHandler { get; set; }
    }
}
