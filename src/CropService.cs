/*
 * Exposes a lazily created shared instance that forwards crop-shape queries, patches and document
 * uploads to an AiprenticeApi client. Each reply becomes a status code plus parsed JSON. Every
 * call blocks until the client's task finishes. Disposing clears the shared instance, so the next
 * Instance access builds a new one.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.IO;

namespace InteriorElevation
{
    internal class CropService : IDisposable
    {
        public static CropService s_instance;

        public static CropService Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new CropService();
                }
                return s_instance;
            }
        }

        private static AiprenticeApi api;

        /// <summary>
        /// The client field is static, so each construction replaces the client used by every
        /// instance.
        /// </summary>
        public CropService()
        {
            api = new AiprenticeApi();
        }

        public async Task<string> GetLoginURL()
        {
            return await api.GetLoginUriString().ConfigureAwait(false);
        }

        /// <summary>
        /// Any value passed in through result is discarded and overwritten, with null on failure or
        /// an empty body.
        /// </summary>
        public HttpStatusCode Query(string uid, string viewData, ref JToken result)
        {
            return GetResponseFromTask(api.GetCropShape(uid, viewData), out result);
        }
        public HttpStatusCode Query(string uid, Stream viewDataStream, ref JToken result)
        {
            return GetResponseFromTask(api.GetCropShape(uid, viewDataStream), out result);
        }

        public HttpStatusCode Patch(string uid, string viewData, ref JToken result)
        {
            return GetResponseFromTask(api.Patch(uid, viewData), out result);
        }

        public HttpStatusCode PutDocument(string uid, string viewData, ref JToken result)
        {
            return GetResponseFromTask(api.PutDocument(uid, viewData), out result);
        }

        private static HttpStatusCode GetResponseFromTask(Task<HttpResponseMessage> respMessageTask, out JToken result)
        {
            // The response is disposed when the method returns, after its body has been read.
            using var respMessage = respMessageTask.Result;
            if (respMessage != null && respMessage.IsSuccessStatusCode)
            {
                string jsonString = respMessage.Content.ReadAsStringAsync().Result;
                // An empty body gives null rather than a parse error; for example, a 204 reply
                // with no content returns 204 with a null result.
                result = (jsonString.Length <= 0) ? null : JToken.Parse(jsonString);
            }
            else
            {
                result = null;
            }
            return respMessage.StatusCode;

        }
        public void Dispose()
        {
            UnInitialize();
            s_instance = null;
        }

        public void UnInitialize()
        {
        }

    }
}
