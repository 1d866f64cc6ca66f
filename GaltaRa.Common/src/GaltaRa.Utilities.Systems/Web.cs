using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace GaltaRa.Utilities.Systems
{
    /// <summary>
    /// HTTP downloads to a file. The URL is used as the caller gives it; a cookie, when given, is
    /// sent as the Cookie header (forum downloads need the login cookie).
    /// </summary>
    public static class Web
    {
        // Archives may be large, so a download is never cut off by the default timeout.
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };

        /// <summary>
        /// Downloads the URL to the path. With async the download runs in the background and the
        /// call returns at once.
        /// </summary>
        public static void DownloadFile(string url, string path, string cookie, bool async)
        {
            Task task = download(url, path, cookie);
            if (!async)
            {
                task.GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Starts the download and reports progress and the end (also on failure) through the
        /// handlers. The event argument types are WebClient's, so WebClient does this download.
        /// </summary>
        public static void DownloadFileAsync(string url, string path, string cookie, AsyncCompletedEventHandler completed, DownloadProgressChangedEventHandler progressChanged)
        {
            WebClient webClient = new WebClient();
            if (!string.IsNullOrEmpty(cookie))
            {
                webClient.Headers.Add(HttpRequestHeader.Cookie, cookie);
            }
            webClient.DownloadProgressChanged += progressChanged;
            webClient.DownloadFileCompleted += completed;
            webClient.DownloadFileCompleted += (sender, e) => webClient.Dispose();
            webClient.DownloadFileAsync(new Uri(url), path);
        }

        /// <summary>
        /// Turns a share link into a direct download link. A OneDrive short link
        /// (https://1drv.ms/...) becomes the OneDrive API content URL of the share; any other URL
        /// is returned as it is.
        /// </summary>
        public static string AdjustURL(string url)
        {
            if (url.StartsWith("https://1drv.ms"))
            {
                string base64Value = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(url));
                return "https://api.onedrive.com/v1.0/shares/u!" + base64Value.TrimEnd('=').Replace("/", "_").Replace("+", "-") + "/root/content";
            }
            return url;
        }

        static async Task download(string url, string path, string cookie)
        {
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url))
            {
                if (!string.IsNullOrEmpty(cookie))
                {
                    request.Headers.Add("Cookie", cookie);
                }
                using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
                {
                    response.EnsureSuccessStatusCode();
                    using (Stream stream = await response.Content.ReadAsStreamAsync())
                    using (FileStream file = File.Create(path))
                    {
                        await stream.CopyToAsync(file);
                    }
                }
            }
        }
    }
}
