// Stand-in for the Unity engine: WWW, real HTTP through HttpClient that completes over frames.
// Nothing leaves this machine: the hosts the game names under ".example" are sent to the local
// server stand-in named by the setting PLINKO_SERVER_URL (default http://127.0.0.1:5080).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        private static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private static int s_inFlight;
        private volatile bool m_done;
        private byte[] m_bytes = Array.Empty<byte>();
        private string m_error;

        public static string ServerUrl
        {
            get
            {
                string url = Environment.GetEnvironmentVariable("PLINKO_SERVER_URL");
                return (string.IsNullOrEmpty(url) ? "http://127.0.0.1:5080" : url).TrimEnd('/');
            }
        }

        /// <summary>
        /// Sends an ".example" host (with or without a scheme) to the local server stand-in.
        /// </summary>
        public static string Resolve(string url)
        {
            string rest = url;
            int scheme = rest.IndexOf("://", StringComparison.Ordinal);
            if (scheme >= 0) rest = rest.Substring(scheme + 3);
            int slash = rest.IndexOf('/');
            string host = slash < 0 ? rest : rest.Substring(0, slash);
            return host.EndsWith(".example", StringComparison.Ordinal) ? ServerUrl + "/" + rest : url;
        }

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, Resolve(url));
            if (postData != null) request.Content = new ByteArrayContent(postData);
            if (headers != null)
                foreach (var h in headers)
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
            Interlocked.Increment(ref s_inFlight);
            Task.Run(async () =>
            {
                try
                {
                    using HttpResponseMessage response = await s_client.SendAsync(request);
                    m_bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e) { m_error = e.Message; }
                m_done = true;
                Interlocked.Decrement(ref s_inFlight);
            });
        }

        /// <summary>
        /// The host's part on quit: waits until every request sent so far has its answer (or its timeout).
        /// </summary>
        public static void WaitForRequestsInFlight() => SpinWait.SpinUntil(() => Volatile.Read(ref s_inFlight) == 0);

        public bool isDone => m_done;
        public string error => m_done ? m_error : null;
        public byte[] bytes => m_done ? m_bytes : Array.Empty<byte>();
        public string text => m_done ? Encoding.UTF8.GetString(m_bytes) : "";
        public Texture2D texture => new Texture2D(1, 1);
        public override bool keepWaiting => !m_done;
    }
}
