// Stand-in for the Addressables package (UnityEngine.AddressableAssets): labels are folders on disk
// (set by the host), "downloads" copy them into a cache under persistentDataPath over several frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.AddressableAssets
{
    public interface IKeyEvaluator { object RuntimeKey { get; } }

    [Serializable]
    public class AssetReference : IKeyEvaluator
    {
        [SerializeField] string m_AssetGUID;
        public AssetReference() { }
        public AssetReference(string key) { m_AssetGUID = key; }
        public object RuntimeKey => m_AssetGUID;
    }

    [Serializable]
    public class AssetLabelReference : IKeyEvaluator
    {
        public string labelString;
        public object RuntimeKey => labelString;
    }

    public class InvalidKeyException : Exception { public InvalidKeyException(object key) : base($"No content for key '{key}'.") { } }

    public static class Addressables
    {
        public enum MergeMode { None, UseFirst, Union, Intersection }

        static readonly Dictionary<string, string> folders = new();
        internal static readonly List<IOperation> ops = new();
        const int Chunk = 64 * 1024;

        // Host hook: the label's content is the folder's files (null removes the label).
        public static void SetLabelFolder(string label, string folder)
        {
            if (folder == null) folders.Remove(label); else folders[label] = folder;
        }

        static string Root => Path.Combine(Application.persistentDataPath, "AddressablesCache");
        static string Key(object key) => (key is IKeyEvaluator e ? e.RuntimeKey : key)?.ToString();
        static string CatalogCache(string label) => Path.Combine(Root, label + ".catalog.json");

        // The label's files missing from its cache (absent, or another size): source, cache path, bytes.
        static IEnumerable<(string src, string dst, long len)> Missing(string label)
        {
            if (!folders.TryGetValue(label, out var dir)) return Enumerable.Empty<(string, string, long)>();
            return Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories)
                .Select(f => (f, Path.Combine(Root, label, Path.GetRelativePath(dir, f)), new FileInfo(f).Length))
                .Where(t => !File.Exists(t.Item2) || new FileInfo(t.Item2).Length != t.Item3).ToList();
        }

        static IEnumerable<string> OutdatedCatalogs() => folders.Where(p =>
        {
            var src = Path.Combine(p.Value, "catalog.json");
            return File.Exists(src) && (!File.Exists(CatalogCache(p.Key)) || !File.ReadAllBytes(src).SequenceEqual(File.ReadAllBytes(CatalogCache(p.Key))));
        }).Select(p => p.Key).ToList();

        static void Tick()
        {
            foreach (var op in ops.ToArray()) if (op.Tick()) ops.Remove(op);
        }

        static H Start<H>(H h) where H : IOperation
        {
            ops.Add(h);
            EngineHost.LateTick -= Tick; // exactly one subscription, even after the host cleared its hooks
            EngineHost.LateTick += Tick;
            return h;
        }

        static AsyncOperationHandle<T> Op<T>(Func<T> work)
        {
            var h = new AsyncOperationHandle<T>();
            h.step = () => { h.Result = work(); return true; };
            return Start(h);
        }

        // Nothing is held for a handle here, so releasing it has nothing to free.
        public static void Release<T>(AsyncOperationHandle<T> handle) { }

        /// <summary>
        /// Completes with true and loads nothing here; the package's InitializeAsync loads its
        /// settings and content catalogs and returns a resource locator.
        /// </summary>
        public static AsyncOperationHandle<bool> InitializeAsync() => Op(() => true);

        public static AsyncOperationHandle<bool> ClearDependencyCacheAsync(object key, bool autoReleaseHandle) => Op(() =>
        {
            var dir = Path.Combine(Root, Key(key));
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            return true;
        });

        // Catalog names are the labels whose folder holds a catalog.json unlike the cached one.
        public static AsyncOperationHandle<List<string>> CheckForCatalogUpdates(bool autoReleaseHandle = true) =>
            Op(() => OutdatedCatalogs().ToList());

        public static AsyncOperationHandle<List<string>> UpdateCatalogs(List<string> catalogs = null, bool autoReleaseHandle = true) => Op(() =>
        {
            var names = catalogs ?? OutdatedCatalogs().ToList();
            Directory.CreateDirectory(Root);
            foreach (var label in names) File.Copy(Path.Combine(folders[label], "catalog.json"), CatalogCache(label), true);
            return names;
        });

        /// <summary>
        /// An unknown label gives 0 bytes here, whereas the package fails the operation with an
        /// InvalidKeyException.
        /// </summary>
        public static AsyncOperationHandle<long> GetDownloadSizeAsync(object key) => Op(() => Missing(Key(key)).Sum(t => t.len));

        // Copies at most 64 KiB a frame, and takes at least three frames.
        public static AsyncOperationHandle DownloadDependenciesAsync(IEnumerable keys, MergeMode mode, bool autoReleaseHandle = false)
        {
            var labels = keys.Cast<object>().Select(Key).ToList();
            bool unknown = labels.Count == 0 || labels.Any(l => l == null || !folders.ContainsKey(l));
            // The mode argument is ignored: the missing files of all keys are merged as with
            // Union, where the package follows the MergeMode, taking only the first key's
            // locations with UseFirst or only the shared ones with Intersection.
            var files = unknown ? new() : labels.SelectMany(Missing).Distinct().ToList();
            var h = new AsyncOperationHandle { total = files.Sum(f => f.len) };
            int fi = 0, frames = 0;
            long off = 0;
            h.step = () =>
            {
                if (unknown) throw new InvalidKeyException(string.Join(", ", labels));
                long budget = Math.Max(1, Math.Min(Chunk, (h.total + 2) / 3));
                while (budget > 0 && fi < files.Count)
                {
                    var (src, dst, len) = files[fi];
                    int n = (int)Math.Min(budget, len - off);
                    Directory.CreateDirectory(Path.GetDirectoryName(dst));
                    using (var i = File.OpenRead(src))
                    using (var o = new FileStream(dst, off == 0 ? FileMode.Create : FileMode.Append))
                    {
                        var buf = new byte[n];
                        i.Position = off;
                        i.ReadExactly(buf);
                        o.Write(buf);
                    }
                    off += n; budget -= n; h.downloaded += n;
                    if (off == len) { fi++; off = 0; }
                }
                return ++frames >= 3 && fi == files.Count;
            };
            return Start(h);
        }

        // The scene is loaded (EngineHost.LoadScene) in a later frame's LateTick; an unknown key fails.
        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true) =>
            Op(() => EngineHost.LoadScene(Key(key)) ? new SceneInstance() : throw new InvalidKeyException(Key(key)));
    }
}
