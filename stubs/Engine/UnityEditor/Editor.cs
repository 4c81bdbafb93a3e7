// Stand-in for the engine's editor API (UnityEditor): an in-memory asset list; Refresh runs every
// [InitializeOnLoadMethod] as a domain reload does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Method)] public sealed class InitializeOnLoadMethodAttribute : Attribute { }

    public static class EditorUtility
    {
        /// <summary>
        /// Does nothing here; the editor marks the object so that the next save writes it.
        /// </summary>
        public static void SetDirty(Object target) { }
    }

    public static class AssetDatabase
    {
        internal static readonly List<(string path, string guid, Object asset)> assets = new();

        public static void CreateAsset(Object asset, string path)
        {
            assets.RemoveAll(a => a.path == path);
            assets.Add((path, Guid.NewGuid().ToString("N"), asset));
        }

        // filter "t:TypeName" matches that type and its subclasses; folders match recursively.
        public static string[] FindAssets(string filter, string[] searchInFolders = null)
        {
            // A filter without the t: prefix matches every asset here, where the editor also
            // searches asset names and labels.
            string type = filter.StartsWith("t:") ? filter.Substring(2).Trim() : null;
            return assets.Where(a => (type == null || IsA(a.asset.GetType(), type))
                    && (searchInFolders == null || searchInFolders.Any(f => a.path.StartsWith(f.TrimEnd('/') + "/"))))
                .Select(a => a.guid).ToArray();
        }

        static bool IsA(Type t, string name)
        {
            for (; t != null; t = t.BaseType) if (t.Name == name) return true;
            return false;
        }

        public static string GUIDToAssetPath(string guid) => assets.FirstOrDefault(a => a.guid == guid).path ?? "";
        public static T LoadAssetAtPath<T>(string assetPath) where T : Object =>
            assets.Where(a => a.path == assetPath).Select(a => a.asset).OfType<T>().FirstOrDefault();
        public static string GetAssetPath(Object assetObject) => assets.FirstOrDefault(a => ReferenceEquals(a.asset, assetObject)).path ?? "";
        /// <summary>
        /// Does nothing here; the editor writes unsaved asset changes to disk.
        /// </summary>
        public static void SaveAssets() { }

        public static void Refresh()
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic
                         && (a == typeof(Object).Assembly || a.GetReferencedAssemblies().Any(r => r.Name == typeof(Object).Assembly.GetName().Name))))
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var m in types.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)))
                    if (m.IsDefined(typeof(InitializeOnLoadMethodAttribute)))
                        try { m.Invoke(null, BindingFlags.DoNotWrapExceptions, null, null, null); } catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
