/*
 * Parses URL strings into a base address, a path, path segments and query parameters, and builds
 * base URLs from a Uri. Parse normalises the input in steps: it decodes the string, flattens hash
 * routes, optionally cuts it down to the query, and adds a scheme when needed. Only then does it
 * let System.Uri split the string, after which it reads the query by hand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace GarbeRel
{
    public class UrlParam
    {
        public class MyUrl
        {
            public MyUrl()
            {
                UrlParams = new Dictionary<string, string>();
                Segments = new List<string>();
            }

            public string url { get; set; }
            public string AbsolutePath { get; set; }
            public List<string> Segments { get; set; } 
            public Dictionary<string,string> UrlParams {get;set;}
        }

        /// <summary>
        /// When isOnlyParam is true, only the text after the first '?' is kept and a placeholder
        /// host is added so that Uri accepts it. In that case url is left null.
        /// </summary>
        public static BaseReturnModel<MyUrl> Parse(string url, bool isOnlyParam = false)
        {
            try
            {
                // The whole string is decoded before splitting, so an encoded '&' or '=' inside a
                // value is later treated as a separator.
                url = HttpUtility.UrlDecode(url);
                if (url.IndexOf("/#/") >= 0)
                {
                    url = url.Replace("/#/", "/");
                }
                var myUrl = new MyUrl();

                //去除link？之前的部分
                if (isOnlyParam)
                {
                    int index = url.IndexOf("?");
                    if (index >= 0)
                    {
                        url = url.Substring(index + 1);
                    }
                    url = "http://127.0.0.1?" + url;
                }

                Uri uri;

                if (Uri.TryCreate(url, UriKind.Absolute, out uri) == false || uri.HostNameType == UriHostNameType.Unknown)
                {
                    url = "http://" + url;
                    uri = new Uri(url);
                }
                if (isOnlyParam == false)
                {
                    myUrl.url = uri.Scheme + "://" + uri.Authority;
                }
                myUrl.AbsolutePath = uri.AbsolutePath;
                // Segments keep their slashes, so the path "/a/b" gives "/", "a/" and "b".
                myUrl.Segments = uri.Segments.Select(e => new { str = e, trimstr = e.Trim('/') }).Where(b => string.IsNullOrEmpty(b.str) == false).Select(b => b.str).ToList();


                var query = uri.Query.TrimStart('?');
                foreach (var str in query.Split('&'))
                {
                    var index = str.IndexOf("=");
                    // Parts without '=' or with an empty key are skipped. The value runs to the
                    // end of the part, so "a=b=c" gives key a with value "b=c". A repeated key
                    // keeps its last value.
                    if (index > 0)
                    {
                        myUrl.UrlParams[str.Substring(0, index)] = str.Substring(index + 1);
                    }
                }

                return new BaseReturnModel<MyUrl>(true, string.Empty, myUrl);
            }
            catch (Exception ex)
            {
                return new BaseReturnModel<MyUrl>(false, ex.Message, null);
            }
        }

        /// <summary>
        /// 获取当前请求根目录
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="isNeedLastBackslash"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetBaseUrl(Uri uri, bool isNeedLastBackslash = true, string path = "")
        {
            var url = uri.Scheme + "://" + uri.Authority;
            if (string.IsNullOrEmpty(path) == false)
            {
                url = url + '/' + path;
            }
            if (isNeedLastBackslash)
            {
                url += '/';
            }
            return url;
        }
    }
}
