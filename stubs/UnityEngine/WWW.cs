// Stand-in for UnityEngine.WWW, WWWForm and Caching (Unity engine): real HTTP through one shared
// HttpClient on a background task (GET, form POST, POST bytes with headers) and file:// URLs read
// from disk. A WWW is a yield instruction that waits until the request is done. Asset bundles are
// engine data, so LoadFromCacheOrDownload fetches nothing: it is done at once with a stand-in
// bundle (see AssetBundle).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient Client = new HttpClient();

        readonly Task _request;
        byte[] _bytes;
        string _error;
        AssetBundle _assetBundle;

        public WWW(string url) : this(url, (byte[])null, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, null)
        {
        }

        public WWW(string url, byte[] postData) : this(url, postData, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            _request = Task.Run(() => Send(postData, headers));
        }

        WWW(string url, AssetBundle assetBundle)
        {
            this.url = url;
            _bytes = new byte[0];
            _assetBundle = assetBundle;
            _request = Task.CompletedTask;
        }

        async Task Send(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (url.StartsWith("file://"))
                {
                    _bytes = File.ReadAllBytes(new Uri(url).LocalPath);
                    return;
                }
                HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                }
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> header in headers)
                    {
                        if (request.Content != null && header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                        {
                            request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
                        }
                        else
                        {
                            request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                }
                using (HttpResponseMessage response = await Client.SendAsync(request).ConfigureAwait(false))
                {
                    _bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                _bytes = new byte[0];
                _error = e.Message;
            }
        }

        public string url { get; }
        public bool isDone { get { return _request.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }
        public byte[] bytes { get { return isDone ? _bytes : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public string error { get { return isDone ? _error : null; } }
        public int bytesDownloaded { get { return bytes.Length; } }
        public AssetBundle assetBundle { get { return _assetBundle; } }

        /// <summary>
        /// An empty body in this stub: disposing neither aborts a request still running nor frees
        /// anything, unlike Unity's WWW, where Dispose aborts the download and releases it.
        /// </summary>
        public void Dispose()
        {
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }

        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
        {
            return new WWW(url, new AssetBundle { _name = Path.GetFileNameWithoutExtension(url) });
        }
    }

    public sealed class WWWForm
    {
        readonly StringBuilder _data = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (_data.Length > 0)
            {
                _data.Append('&');
            }
            _data.Append(WWW.EscapeURL(fieldName)).Append('=').Append(WWW.EscapeURL(value));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public byte[] data { get { return Encoding.UTF8.GetBytes(_data.ToString()); } }
    }

    /// <summary>
    /// Fixed values in this stub: the cache always reports 0 bytes used and no version cached,
    /// where Unity reports what LoadFromCacheOrDownload has stored.
    /// </summary>
    public sealed class Caching
    {
        public static long spaceOccupied { get { return 0; } }

        public static bool IsVersionCached(string url, int version)
        {
            return false;
        }
    }
}
