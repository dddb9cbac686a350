// Stand-in for UnityEngine.WWW and WWWForm (Unity engine API): file:// and http:// loads that run in the background while frames go on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
        readonly List<Tuple<string, byte[], string, string>> m_files = new List<Tuple<string, byte[], string, string>>();
        public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_files.Add(Tuple.Create(fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }
        // Url-encoded fields, or multipart when binary data was added, as Unity sends them.
        internal HttpContent ToContent()
        {
            if (m_files.Count == 0) return new FormUrlEncodedContent(m_fields);
            MultipartFormDataContent l_content = new MultipartFormDataContent();
            foreach (KeyValuePair<string, string> f in m_fields) l_content.Add(new StringContent(f.Value), f.Key);
            foreach (Tuple<string, byte[], string, string> f in m_files)
            {
                ByteArrayContent l_file = new ByteArrayContent(f.Item2);
                l_file.Headers.ContentType = new MediaTypeHeaderValue(f.Item4);
                l_content.Add(l_file, f.Item1, f.Item3);
            }
            return l_content;
        }
    }

    public sealed class WWW : IDisposable
    {
        static readonly HttpClient s_client = new HttpClient();
        readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
        volatile bool m_done;
        long m_received, m_total = -1;
        byte[] m_bytes;
        string m_error;
        AssetBundle m_assetBundle;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            // A local file is read at once (the coroutine still resumes on a later frame); a web address in the background.
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) Load(null).Wait();
            else Task.Run(() => Load(form == null ? null : form.ToContent()));
        }

        async Task Load(HttpContent p_post)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string l_path = url.Substring(7);
                    if (Path.DirectorySeparatorChar == '/') l_path = l_path.Replace('\\', '/');
                    m_bytes = File.ReadAllBytes(l_path);
                    m_received = m_total = m_bytes.Length;
                }
                else
                {
                    HttpRequestMessage l_request = new HttpRequestMessage(p_post == null ? HttpMethod.Get : HttpMethod.Post, url) { Content = p_post };
                    using (HttpResponseMessage l_response = await s_client.SendAsync(l_request, HttpCompletionOption.ResponseHeadersRead, m_cancel.Token))
                    {
                        m_total = l_response.Content.Headers.ContentLength ?? -1;
                        MemoryStream l_data = new MemoryStream();
                        using (Stream l_stream = await l_response.Content.ReadAsStreamAsync(m_cancel.Token))
                        {
                            byte[] l_buffer = new byte[65536];
                            for (int n; (n = await l_stream.ReadAsync(l_buffer, 0, l_buffer.Length, m_cancel.Token)) > 0;)
                            {
                                l_data.Write(l_buffer, 0, n);
                                Interlocked.Add(ref m_received, n);
                            }
                        }
                        m_bytes = l_data.ToArray();
                        if (!l_response.IsSuccessStatusCode) m_error = (int)l_response.StatusCode + " " + l_response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                m_error = e is FileNotFoundException || e is DirectoryNotFoundException ? "Couldn't open file " + url : e.Message;
                if (m_bytes == null) m_bytes = new byte[0];
            }
            m_done = true;
        }

        public string url { get; private set; }
        public bool isDone { get { return m_done; } }
        public float progress
        {
            get { return m_done ? 1f : m_total > 0 ? Math.Min(0.99f, (float)Interlocked.Read(ref m_received) / m_total) : 0f; }
        }
        public string error { get { return m_done ? m_error : null; } }
        public byte[] bytes { get { return m_done ? m_bytes : null; } }
        public string text
        {
            get
            {
                if (!m_done || m_bytes == null) return "";
                string l_text = System.Text.Encoding.UTF8.GetString(m_bytes);
                return l_text.Length > 0 && l_text[0] == '\uFEFF' ? l_text.Substring(1) : l_text;
            }
        }
        // A new texture of the loaded image each time, as in Unity.
        public Texture2D texture
        {
            get { Texture2D t = new Texture2D(2, 2); if (bytes != null) t.LoadImage(bytes); return t; }
        }
        public void LoadImageIntoTexture(Texture2D tex) { if (bytes != null) tex.LoadImage(bytes); }
        /// <summary>
        /// threeD and stream are ignored in this stub, which makes a plain clip from the loaded
        /// bytes, unlike Unity, which uses them to make a 3D clip and to stream it.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream)
        {
            return bytes == null ? null : new AudioClip { name = Path.GetFileNameWithoutExtension(url.Replace('\\', '/')), m_data = bytes };
        }
        // The loaded zip read as a bundle (the same one on every access); null when the data is no bundle.
        public AssetBundle assetBundle
        {
            get
            {
                if (m_assetBundle == null && bytes != null && error == null)
                {
                    m_assetBundle = AssetBundle.FromZip(bytes);
                    if (m_assetBundle == null) Debug.LogError("The asset bundle '" + url + "' can't be loaded because it is not a valid asset bundle.");
                }
                return m_assetBundle;
            }
        }
        public void Dispose()
        {
            m_cancel.Cancel();
            m_bytes = null;
        }
    }
}
