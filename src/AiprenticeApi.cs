/*
 * Sends the add-in's requests to the crop service through one HttpClient whose base address comes
 * from CROP_SERVICE_URL, or from a local address when that variable is unset. Records go out as
 * UTF-8 JSON, either from a string or from a stream. Each method returns the request's task
 * without awaiting it, so the caller must await it and read the status and body.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace InteriorElevation
{
    /// <summary>
    /// HTTP client of the crop web service. Its base address is the CROP_SERVICE_URL setting, an
    /// environment variable read when the client is made.
    /// </summary>
    internal class AiprenticeApi
    {
        public const string BaseAddressSetting = "CROP_SERVICE_URL";

        private readonly HttpClient _client = new HttpClient
        {
            BaseAddress = new Uri((Environment.GetEnvironmentVariable(BaseAddressSetting) ?? "http://127.0.0.1:5080").TrimEnd('/') + "/")
        };

        public Task<string> GetLoginUriString()
        {
            return _client.GetStringAsync("login-url");
        }

        public Task<HttpResponseMessage> GetCropShape(string uid, string viewData)
        {
            return _client.PostAsync($"crop/{uid}", Json(viewData));
        }

        public Task<HttpResponseMessage> GetCropShape(string uid, Stream viewDataStream)
        {
            var content = new StreamContent(viewDataStream);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            return _client.PostAsync($"crop/{uid}", content);
        }

        public Task<HttpResponseMessage> Patch(string uid, string viewData)
        {
            return _client.PatchAsync($"documents/{uid}", Json(viewData));
        }

        public Task<HttpResponseMessage> PutDocument(string uid, string viewData)
        {
            return _client.PutAsync($"documents/{uid}", Json(viewData));
        }

        private static StringContent Json(string data)
        {
            return new StringContent(data, Encoding.UTF8, "application/json");
        }
    }
}
