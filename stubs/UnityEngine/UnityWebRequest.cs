// Stands in for UnityEngine.Networking.UnityWebRequest (GET on HttpClient), with a host map that points host names at other addresses (UNITY_HOSTS, UNITY_HOSTS_FILE).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] m_Data = new byte[0];

        public string text { get { return System.Text.Encoding.UTF8.GetString(m_Data); } }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest
    {
        private static readonly HttpClient s_Client = new HttpClient();

        private readonly string m_Url;
        private UnityWebRequestAsyncOperation m_Operation;

        public UnityWebRequest(string url)
        {
            m_Url = url;
            downloadHandler = new DownloadHandler();
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri);
        }

        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get { return responseCode >= 400; } }

        // Sends at once; the operation is done when the response has been read (or has failed).
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            m_Operation = new UnityWebRequestAsyncOperation();
            // The request runs on the thread pool, and responseCode, error and m_Done are written
            // from there. In Unity the operation completes on the main thread.
            _ = Send(MapHost(m_Url), m_Operation);
            return m_Operation;
        }

        private async Task Send(string url, AsyncOperation operation)
        {
            try
            {
                using (HttpResponseMessage response = await s_Client.GetAsync(url).ConfigureAwait(false))
                {
                    responseCode = (long)response.StatusCode;
                    downloadHandler.m_Data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (responseCode >= 400)
                        error = "HTTP/" + response.Version + " " + responseCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host";
            }
            finally
            {
                operation.m_Done = true;
            }
        }

        // The host map: "host=address[:port]" entries, comma-separated in UNITY_HOSTS and one a
        // line in the file UNITY_HOSTS_FILE names ('#' starts a comment). A URL whose host has an
        // entry is sent to that address instead, keeping scheme, path and query; else unchanged.
        internal static string MapHost(string url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) return url;
            string target;
            if (!ReadHostMap().TryGetValue(uri.Host, out target)) return url;
            var builder = new UriBuilder(uri);
            int colon = target.LastIndexOf(':');
            if (colon > 0 && target.IndexOf(']') < colon)
            {
                builder.Host = target.Substring(0, colon);
                builder.Port = int.Parse(target.Substring(colon + 1));
            }
            else
            {
                builder.Host = target;
            }
            return builder.Uri.AbsoluteUri;
        }

        private static Dictionary<string, string> ReadHostMap()
        {
            var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string file = Environment.GetEnvironmentVariable("UNITY_HOSTS_FILE");
            if (!string.IsNullOrEmpty(file) && File.Exists(file))
                foreach (string line in File.ReadAllLines(file))
                    AddEntry(map, line.Split('#')[0]);
            string env = Environment.GetEnvironmentVariable("UNITY_HOSTS");
            if (!string.IsNullOrEmpty(env))
                foreach (string entry in env.Split(','))
                    AddEntry(map, entry);
            return map;
        }

        private static void AddEntry(Dictionary<string, string> map, string entry)
        {
            int eq = entry.IndexOf('=');
            if (eq <= 0) return;
            string host = entry.Substring(0, eq).Trim(), target = entry.Substring(eq + 1).Trim();
            if (host.Length > 0 && target.Length > 0) map[host] = target;
        }
    }
}
