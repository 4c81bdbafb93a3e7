// Stand-in for the Addressables package (UnityEngine.ResourceManagement): operation handles that
// complete in the engine's frame loop.
using System;
using System.Threading.Tasks;

namespace UnityEngine.ResourceManagement.ResourceProviders { public struct SceneInstance { } }

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    public struct DownloadStatus
    {
        public long TotalBytes, DownloadedBytes;
        public bool IsDone;
        public float Percent => TotalBytes > 0 ? (float)DownloadedBytes / TotalBytes : IsDone ? 1f : 0f;
    }

    internal interface IOperation { bool Tick(); }

    /// <summary>
    /// A class here, so a handle field left unset is null; the package's handle is a struct, whose
    /// default value is an invalid handle.
    /// </summary>
    public class AsyncOperationHandle<T> : IOperation
    {
        readonly TaskCompletionSource<T> tcs = new(TaskCreationOptions.RunContinuationsAsynchronously);
        Action<AsyncOperationHandle<T>> completed;
        bool started;
        internal Func<bool> step; // one frame of work; true when done (sets Result) or throws to fail
        internal long total, downloaded;

        public T Result { get; internal set; }
        public AsyncOperationStatus Status { get; private set; }
        public Exception OperationException { get; private set; }
        public bool IsDone => Status != AsyncOperationStatus.None;
        public Task<T> Task => tcs.Task;
        public event Action<AsyncOperationHandle<T>> Completed
        {
            add { if (IsDone) value(this); else completed += value; }
            remove => completed -= value;
        }
        public DownloadStatus GetDownloadStatus() => new() { TotalBytes = total, DownloadedBytes = downloaded, IsDone = IsDone };

        // Work starts in the frame after the one the operation was made in.
        bool IOperation.Tick()
        {
            if (!started) return !(started = true);
            try { if (!step()) return false; }
            catch (Exception e) { OperationException = e; }
            Status = OperationException == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            if (OperationException == null) tcs.SetResult(Result); else tcs.SetException(OperationException);
            foreach (Action<AsyncOperationHandle<T>> h in completed?.GetInvocationList() ?? Array.Empty<Delegate>())
                try { h(this); } catch (Exception e) { Debug.LogException(e); }
            return true;
        }
    }

    public class AsyncOperationHandle : AsyncOperationHandle<object> { }
}
