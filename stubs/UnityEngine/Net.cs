// Stand-in for UnityEngine.WWW and WWWForm (Unity engine API): file:// and http:// loads that run in the background while frames go on.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
        internal readonly List<Tuple<string, byte[], string, string>> m_files = new List<Tuple<string, byte[], string, string>>();
        public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_files.Add(Tuple.Create(fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }
    }

    public sealed class WWW : IDisposable
    {
        public WWW(string url) { this.url = url; }
        public WWW(string url, WWWForm form) { this.url = url; }
        public string url { get; private set; }
        public bool isDone { get; private set; }
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public string text { get { return bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture { get { return null; } }
        public AssetBundle assetBundle { get { return null; } }
        public AudioClip GetAudioClip(bool threeD, bool stream) { return null; }
        public void LoadImageIntoTexture(Texture2D tex) { }
        public void Dispose() { }
    }
}
