// Stand-in for Unity Addressables: loads complete on a later PlayerLoop frame with blank placeholder assets named after the key.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    // One load or download: done in the first frame after the one it was asked in (or, asked between frames, in the next).
    internal class AsyncOp
    {
        internal object key;
        internal Type type;
        internal object result;
        internal bool bDone;
        internal bool bReleased;
        internal int iFrame;
        internal readonly List<KeyValuePair<Delegate, Action>> handlers = new List<KeyValuePair<Delegate, Action>>();

        internal void AddHandler(Delegate handler, Action call)
        {
            handlers.Add(new KeyValuePair<Delegate, Action>(handler, call));
            if (bDone)
                OpManager.Queue(this);
        }

        internal void RemoveHandler(Delegate handler)
        {
            int index = handlers.FindLastIndex(kv => kv.Key.Equals(handler));
            if (index >= 0)
                handlers.RemoveAt(index);
        }
    }

    internal static class OpManager
    {
        static readonly List<AsyncOp> pending = new List<AsyncOp>();

        static OpManager()
        {
            PlayerLoop.AddResetHook(Clear);
        }

        internal static void Queue(AsyncOp op)
        {
            PlayerLoop.OnFrame -= Update;
            PlayerLoop.OnFrame += Update;
            op.iFrame = Time.frameCount;
            if (!pending.Contains(op))
                pending.Add(op);
        }

        static void Update(float dt)
        {
            int iFrame = Time.frameCount;
            List<AsyncOp> due = pending.FindAll(op => op.iFrame < iFrame);
            pending.RemoveAll(op => op.iFrame < iFrame);
            foreach (AsyncOp op in due)
            {
                if (op.bReleased)
                    continue;
                if (!op.bDone)
                {
                    // In this stub any key loads and gives a blank placeholder named after the
                    // key's file name. Real Addressables fails the load for a key it cannot locate
                    // and returns the actual asset otherwise.
                    op.result = op.type == null ? null : Placeholder.Create(op.type, Path.GetFileNameWithoutExtension(op.key.ToString()));
                    op.bDone = true;
                }
                KeyValuePair<Delegate, Action>[] calls = op.handlers.ToArray();
                op.handlers.Clear();
                foreach (KeyValuePair<Delegate, Action> call in calls)
                    call.Value();
            }
        }

        internal static void Clear()
        {
            pending.Clear();
        }
    }

    // Blank asset of the asked type: an inactive GameObject, or an object of that type, named as asked.
    internal static class Placeholder
    {
        internal static object Create(Type type, string name)
        {
            if (type == typeof(GameObject))
            {
                GameObject go = new GameObject(name);
                go.SetActive(false);
                return go;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                so.name = name;
                return so;
            }
            object obj;
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null)
            {
                obj = ctor.Invoke(null);
            }
            else
            {
                ConstructorInfo[] ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                Array.Sort(ctors, (a, b) => a.GetParameters().Length.CompareTo(b.GetParameters().Length));
                ParameterInfo[] parameters = ctors[0].GetParameters();
                object[] args = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                    args[i] = parameters[i].ParameterType.IsValueType ? Activator.CreateInstance(parameters[i].ParameterType) : null;
                obj = ctors[0].Invoke(args);
            }
            Object uobj = obj as Object;
            if (uobj != null)
                uobj.name = name;
            return obj;
        }
    }

    public struct AsyncOperationHandle<TObject>
    {
        internal AsyncOp op;

        internal AsyncOperationHandle(AsyncOp op)
        {
            this.op = op;
        }

        public TObject Result
        {
            get { return op == null || op.result == null ? default(TObject) : (TObject)op.result; }
        }

        public bool IsValid()
        {
            return op != null && !op.bReleased;
        }

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                AsyncOperationHandle<TObject> self = this;
                op.AddHandler(value, () => value(self));
            }
            remove
            {
                op.RemoveHandler(value);
            }
        }
    }

    public struct AsyncOperationHandle
    {
        internal AsyncOp op;

        internal AsyncOperationHandle(AsyncOp op)
        {
            this.op = op;
        }

        public bool IsValid()
        {
            return op != null && !op.bReleased;
        }

        public event Action<AsyncOperationHandle> Completed
        {
            add
            {
                AsyncOperationHandle self = this;
                op.AddHandler(value, () => value(self));
            }
            remove
            {
                op.RemoveHandler(value);
            }
        }
    }
}

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public interface IResourceLocation
    {
        string PrimaryKey { get; }
    }

    internal class PlaceholderLocation : IResourceLocation
    {
        public string PrimaryKey { get; }

        internal PlaceholderLocation(string key)
        {
            PrimaryKey = key;
        }
    }
}

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    public interface IResourceLocator
    {
        bool Locate(object key, Type type, out IList<IResourceLocation> locations);
    }

    // Every key has a blank placeholder, so every key is located.
    internal class PlaceholderLocator : IResourceLocator
    {
        /// <summary>
        /// This stub locates every key and returns true, whereas a real Addressables locator
        /// returns false for a key it does not hold.
        /// </summary>
        public bool Locate(object key, Type type, out IList<IResourceLocation> locations)
        {
            locations = new List<IResourceLocation> { new PlaceholderLocation(key.ToString()) };
            return true;
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        static readonly List<IResourceLocator> locators = new List<IResourceLocator> { new PlaceholderLocator() };

        public static IEnumerable<IResourceLocator> ResourceLocators
        {
            get { return locators; }
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            AsyncOp op = new AsyncOp { key = key, type = typeof(TObject) };
            OpManager.Queue(op);
            return new AsyncOperationHandle<TObject>(op);
        }

        public static AsyncOperationHandle DownloadDependenciesAsync(object key)
        {
            AsyncOp op = new AsyncOp { key = key };
            OpManager.Queue(op);
            return new AsyncOperationHandle(op);
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
            Release(handle.op);
        }

        public static void Release(AsyncOperationHandle handle)
        {
            Release(handle.op);
        }

        static void Release(AsyncOp op)
        {
            if (op == null || op.bReleased)
                return;
            op.bReleased = true;
            op.handlers.Clear();
            GameObject go = op.result as GameObject;
            if (go != null)
                Object.Destroy(go);
        }
    }
}
