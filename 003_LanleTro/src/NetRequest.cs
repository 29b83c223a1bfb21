/*
 * Calls an external HTTP service through RestSharp, splitting the URL into a client base and a
 * full request Uri. Optional headers and a non-null parameter go out, the parameter as a JSON
 * body. The reply content is deserialized with Json.NET, and any exception gives default(T).
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Net;

namespace LanleTro
{
    public class NetRequest
    {
        /// <summary>
        /// NetRequest 呼叫外部服務
        /// </summary>
        public static T ForJson<T, S>(S param, string url, Method method = Method.POST, Dictionary<string, string> Headers = null)
        {
            try
            {
                Uri uri = new Uri(url);
                // The client gets only the scheme and authority (host and port), while the request
                // below is given the full Uri with its path and query.
                string baseUrl = uri.Scheme + "://" + uri.Authority;
                RestClient client = new RestClient(baseUrl);
                var request = new RestRequest(uri, method);
                IRestResponse response;

                if (Headers != null)
                {
                    foreach (var item in Headers)
                    {
                        request.AddHeader(item.Key, item.Value);
                    }
                }

                request.RequestFormat = DataFormat.Json;
                if (param != null)
                {
                    request.AddBody(param);
                }


                response = client.Execute(request);
                var returnData = default(T);
                // Only status 200 is deserialized; other statuses, including other 2xx codes,
                // return default(T).
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    returnData = JsonConvert.DeserializeObject<T>(response.Content);
                }

                return returnData;
            }
            catch (Exception)
            {
                return default(T);
            }

        }
    }

 
}
