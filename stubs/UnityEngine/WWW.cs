// Stand-in for Unity's WWW, WWWForm, AssetBundle and Caching: the request is made synchronously
// in the constructor through HttpClient (whose default handler honours http_proxy), so isDone is
// true at once and failures land in error; a device set offline (EngineHost.internetReachability)
// reaches no host. Downloaded asset bundles are blank.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddField(string fieldName, int value) => AddField(fieldName, value.ToString());
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? ""))));
        public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
    }

    public sealed class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public string url { get; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string error { get; private set; }
        public bool isDone => true;
        public float progress => 1;
        public AssetBundle assetBundle { get; private set; }
        public string text => Encoding.UTF8.GetString(bytes);

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                error = "Cannot resolve destination host";
                return;
            }
            try
            {
                var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null) req.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (var h in headers)
                        if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value)) req.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using (HttpResponseMessage res = client.Send(req))
                {
                    using (var ms = new MemoryStream())
                    {
                        res.Content.ReadAsStream().CopyTo(ms);
                        bytes = ms.ToArray();
                    }
                    if (!res.IsSuccessStatusCode) error = (int)res.StatusCode + " " + res.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.InnerException?.Message ?? e.Message;
            }
        }

        /// <summary>
        /// Always makes a fresh request, even when Caching already records this url at this
        /// version; Unity loads a bundle whose version is cached without downloading it again. A
        /// failed request leaves assetBundle null and records no version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            var w = new WWW(url);
            if (w.error == null)
            {
                w.assetBundle = new AssetBundle { name = url };
                Caching.versions[url] = version;
            }
            return w;
        }

        public void Dispose() { }
    }

    public static class Caching
    {
        internal static readonly Dictionary<string, int> versions = new Dictionary<string, int>();
        public static bool IsVersionCached(string url, int version) => versions.TryGetValue(url, out int v) && v == version;
    }

    // A blank bundle: it holds no assets.
    public class AssetBundle : Object
    {
        public bool Contains(string name) => false;
        public Object Load(string name) => null;
        public Object Load(string name, Type type) => null;
        public AssetBundleRequest LoadAsync(string name, Type type) => new AssetBundleRequest();
        public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
    }

    public sealed class AssetBundleRequest : YieldInstruction
    {
        public bool isDone => true;
        public Object asset => null;
    }
}
