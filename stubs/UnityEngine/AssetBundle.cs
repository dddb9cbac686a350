// Stand-in for UnityEngine.AssetBundle (Unity engine API): a zip of the theme's files.
using System;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        public bool Contains(string name) { return false; }
        public Object Load(string name) { return null; }
        public Object Load(string name, Type type) { return null; }
        public Object[] LoadAll() { return new Object[0]; }
        public void Unload(bool unloadAllLoadedObjects) { }
    }
}
