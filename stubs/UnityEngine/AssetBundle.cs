// Stand-in for UnityEngine.AssetBundle (Unity engine API): a zip of the theme's files, read from a WWW's bytes.
//
// The naming rule (the server stand-in builds the zips by it):
// - each zip entry is one file of the theme, under its path relative to the theme's folder ('/' separated; folders allowed);
// - an asset's name is the entry's file name without folders and extension, which is what the callers ask for
//   (WWWIP.GetResourceNameForAssetBundle: the file name of the path, without extension);
// - Load(name) and Contains(name) compare names ignoring case; when two entries share a name, the first in the zip wins;
// - the asset's kind follows the extension as in Resources: .txt/.json/.bytes/... -> TextAsset, .png/.jpg -> Texture2D,
//   .wav/.ogg/.mp3 -> AudioClip; an entry of any other extension loads as a TextAsset of its bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        readonly List<KeyValuePair<string, byte[]>> m_entries = new List<KeyValuePair<string, byte[]>>();
        readonly Dictionary<string, Object> m_loaded = new Dictionary<string, Object>();

        AssetBundle() { }

        internal static AssetBundle FromZip(byte[] p_zip)
        {
            try
            {
                AssetBundle l_bundle = new AssetBundle();
                using (ZipArchive l_zip = new ZipArchive(new MemoryStream(p_zip), ZipArchiveMode.Read))
                    foreach (ZipArchiveEntry e in l_zip.Entries)
                    {
                        if (e.FullName.EndsWith("/")) continue;
                        MemoryStream l_data = new MemoryStream();
                        using (Stream s = e.Open()) s.CopyTo(l_data);
                        l_bundle.m_entries.Add(new KeyValuePair<string, byte[]>(e.FullName, l_data.ToArray()));
                    }
                return l_bundle;
            }
            catch (InvalidDataException) { return null; }
        }

        static string AssetName(string p_entry) { return Path.GetFileNameWithoutExtension(p_entry.Replace('\\', '/')); }
        string FindEntry(string p_name)
        {
            return m_entries.Select(e => e.Key).FirstOrDefault(k => string.Equals(AssetName(k), p_name, StringComparison.OrdinalIgnoreCase));
        }

        public bool Contains(string name) { return FindEntry(name) != null; }
        public Object Load(string name) { return Load(name, typeof(Object)); }
        public Object Load(string name, Type type)
        {
            string l_entry = FindEntry(name);
            if (l_entry == null) return null;
            Object l_asset = LoadEntry(l_entry);
            return type.IsInstanceOfType(l_asset) ? l_asset : null;
        }
        public Object[] LoadAll() { return m_entries.Select(e => LoadEntry(e.Key)).ToArray(); }
        Object LoadEntry(string p_entry)
        {
            Object l_asset;
            if (m_loaded.TryGetValue(p_entry, out l_asset) && l_asset != null) return l_asset;
            byte[] l_bytes = m_entries.First(e => e.Key == p_entry).Value;
            l_asset = Resources.FromBytes(AssetName(p_entry), Path.GetExtension(p_entry), l_bytes);
            if (l_asset == null) { l_asset = new TextAsset(l_bytes); l_asset.name = AssetName(p_entry); }
            return m_loaded[p_entry] = l_asset;
        }
        // The bundle is gone; with true, the assets loaded from it too.
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (Object o in m_loaded.Values) DestroyImmediate(o);
            m_loaded.Clear();
            m_entries.Clear();
            DestroyImmediate(this);
        }
    }
}
