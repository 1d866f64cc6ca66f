// Stand-in for the online servers: the S3 flight-plan bucket (ListObjectsV2, path-style), the file hosts, the update/version files and the user counter, all served from one folder.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace OnlineServer
{
    /// <summary>
    /// Serves the folder at http://127.0.0.1:&lt;port&gt;/. A path is a file under the folder, so a bucket is a
    /// subfolder: GET /&lt;bucket&gt;?list-type=2&amp;prefix=P lists the files of folder/&lt;bucket&gt; whose key starts
    /// with P, and GET /&lt;bucket&gt;/&lt;key&gt; (or any other path) returns the file. A GET of a *.php file is the
    /// user counter: the file holds the last id handed out; userID=0 (or none) gets the next id, a known
    /// id is answered as it is.
    /// </summary>
    public static class Program
    {
        static readonly object counterLock = new object();

        /// <summary>
        /// OnlineServer &lt;folder&gt; &lt;port&gt;: serves until the process is ended.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: OnlineServer <folder> <port>");
                return 1;
            }
            Start(args[0], int.Parse(args[1]));
            Console.WriteLine("Serving " + Path.GetFullPath(args[0]) + " at http://127.0.0.1:" + args[1] + "/");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>
        /// Starts serving the folder on 127.0.0.1:port in the background. Stop() the listener to end.
        /// </summary>
        public static HttpListener Start(string folder, int port)
        {
            string root = Path.GetFullPath(folder);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    ThreadPool.QueueUserWorkItem(_ => answer(root, context));
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        static void answer(string root, HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                NameValueCollection query = context.Request.QueryString;
                string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).Trim('/');
                string local = Path.Combine(root, path.Replace('/', Path.DirectorySeparatorChar));
                byte[] body;
                string type = "application/octet-stream";
                if (query["list-type"] == "2" && Directory.Exists(local))
                {
                    body = Encoding.UTF8.GetBytes(list(local, path, query["prefix"] ?? "", query["encoding-type"] == "url"));
                    type = "application/xml";
                }
                else if (path.EndsWith(".php", StringComparison.OrdinalIgnoreCase))
                {
                    body = Encoding.UTF8.GetBytes(count(local, query["userID"]));
                    type = "text/plain";
                }
                else if (File.Exists(local))
                {
                    body = File.ReadAllBytes(local);
                }
                else
                {
                    response.StatusCode = 404;
                    body = new byte[0];
                }
                response.ContentType = type;
                response.ContentLength64 = body.Length;
                if (context.Request.HttpMethod != "HEAD")
                {
                    response.OutputStream.Write(body, 0, body.Length);
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                response.StatusCode = 500;
            }
            finally
            {
                response.Close();
            }
        }

        /// <summary>
        /// The ListBucketResult of S3 ListObjectsV2: every file below the bucket folder whose key
        /// (its path with '/') starts with the prefix, in key order, all in one page.
        /// </summary>
        static string list(string bucketFolder, string bucket, string prefix, bool urlEncoded)
        {
            XNamespace ns = "http://s3.amazonaws.com/doc/2006-03-01/";
            var files = Directory.EnumerateFiles(bucketFolder, "*", SearchOption.AllDirectories)
                .Select(f => new { Key = Path.GetRelativePath(bucketFolder, f).Replace(Path.DirectorySeparatorChar, '/'), Info = new FileInfo(f) })
                .Where(f => f.Key.StartsWith(prefix, StringComparison.Ordinal))
                .OrderBy(f => f.Key, StringComparer.Ordinal)
                .ToList();
            XElement result = new XElement(ns + "ListBucketResult",
                new XElement(ns + "Name", bucket),
                new XElement(ns + "Prefix", prefix),
                new XElement(ns + "KeyCount", files.Count),
                new XElement(ns + "MaxKeys", 1000),
                new XElement(ns + "IsTruncated", "false"),
                files.Select(f => new XElement(ns + "Contents",
                    new XElement(ns + "Key", urlEncoded ? Uri.EscapeDataString(f.Key).Replace("%2F", "/") : f.Key),
                    new XElement(ns + "LastModified", f.Info.LastWriteTimeUtc.ToString("yyyy-MM-ddTHH:mm:ss.fffZ")),
                    new XElement(ns + "Size", f.Info.Length),
                    new XElement(ns + "StorageClass", "STANDARD"))));
            return new XDeclaration("1.0", "UTF-8", null) + "\n" + result;
        }

        /// <summary>
        /// The user counter kept in the file: a known id (above 0) is answered as it is, otherwise the
        /// next id is written to the file and answered.
        /// </summary>
        static string count(string counterFile, string userID)
        {
            if (int.TryParse(userID, out int known) && known > 0)
            {
                return known.ToString();
            }
            lock (counterLock)
            {
                int last = File.Exists(counterFile) ? int.Parse(File.ReadAllText(counterFile).Trim()) : 0;
                Directory.CreateDirectory(Path.GetDirectoryName(counterFile));
                File.WriteAllText(counterFile, (last + 1).ToString());
                return (last + 1).ToString();
            }
        }
    }
}
