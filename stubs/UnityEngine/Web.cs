// Stand-in for Unity's WWW and WWWForm: real HTTP requests and file:// reads, done in the
// background; the first look at isDone waits for the answer (at most the 10 s timeout), so the
// frames, which the host runs faster than real time, see the same answer in every run. A setting
// (STUB_WEB_SERVER) sends every request for a host other than this machine to the local
// replacement of the game's web servers, keeping the path. With the network off (STUB_NETWORK) a
// request ends with an error, as on a device without network.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task task;
        byte[] result;
        string failure;

        public string url { get; }
        public override bool keepWaiting => !isDone;
        public bool isDone { get { task.Wait(); return true; } }
        public string error => isDone ? failure : null;
        public byte[] bytes => isDone ? result ?? new byte[0] : new byte[0];
        public string text => isDone && result != null ? Encoding.UTF8.GetString(result) : string.Empty;
        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2) { name = url.Substring(url.LastIndexOf('/') + 1) };
                t.LoadImage(bytes);
                return t;
            }
        }

        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            task = Task.Run(() => Fetch(Route(url), form));
        }

        /// <summary>A host that is not this machine is served by the local replacement.</summary>
        internal static string Route(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || uri.IsFile || uri.IsLoopback) return url;
            string server = StubSettings.Get("STUB_WEB_SERVER", "http://127.0.0.1:18080").TrimEnd('/');
            return server + uri.PathAndQuery;
        }

        async Task Fetch(string address, WWWForm form)
        {
            try
            {
                if (address.StartsWith("file://")) { result = File.ReadAllBytes(new Uri(address).LocalPath); return; }
                if (Application.internetReachability == NetworkReachability.NotReachable) { failure = "Cannot resolve destination host"; return; }
                HttpResponseMessage response = form == null
                    ? await client.GetAsync(address)
                    : await client.PostAsync(address, new FormUrlEncodedContent(form.fields));
                result = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e) { failure = e.GetBaseException().Message; }
        }

        public void Dispose() { }
    }
}
