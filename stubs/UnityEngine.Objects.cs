// Stand-in for UnityEngine's Instantiate (copying a hierarchy with its serialized fields, like Unity's serializer does).
#pragma warning disable SYSLIB0050 // IsSerializable / IsNotSerialized: Unity's own serializer rules
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    // a serialized value that copies itself on Instantiate (e.g. UnityEvent with its listeners)
    internal interface IInstantiateCopy
    {
        object CopyForInstantiate(Func<object, object> remap);
    }

    static class Instantiation
    {
        const int MaxDepth = 10;

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) return CloneAsset(original);

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<(Component src, Component dst)> comps = new List<(Component, Component)>();
            List<GameObject> made = new List<GameObject>();
            Transform srcRoot = srcGo.transform;
            GameObject root = CloneTree(srcRoot, map, comps, made);
            root.name = srcGo.name + "(Clone)";

            Func<object, object> remap = o => o != null && map.TryGetValue(o, out object m) ? m : o;
            foreach (var (src, dst) in comps)
            {
                if (src is Behaviour sb && dst is Behaviour db) db.m_Enabled = sb.m_Enabled;
                CopySerializedFields(src, dst, remap, IsOdin(src.GetType()), 0);
            }

            Transform rt = root.transform;
            if (parent != null)
            {
                rt.m_Parent = parent;
                parent.m_Children.Add(rt);
            }
            if (position.HasValue)
            {
                rt.position = position.Value;
                rt.rotation = rotation ?? Quaternion.identity;
            }
            else if (parent == null || worldPositionStays)
            {
                rt.position = srcRoot.position;
                rt.rotation = srcRoot.rotation;
            }

            foreach (GameObject go in made) go.m_Building = false;
            foreach (GameObject go in made)
            {
                if (!go.m_Destroyed && go.activeInHierarchy) Lifecycle.Activated(go);
            }

            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CloneTree(Transform src, Dictionary<object, object> map, List<(Component, Component)> comps, List<GameObject> made)
        {
            GameObject sg = src.gameObject;
            GameObject go = new GameObject(sg.name, src is RectTransform, true);
            made.Add(go);
            go.tag = sg.tag;
            go.layer = sg.layer;
            go.m_ActiveSelf = sg.m_ActiveSelf;
            go.transform.CopyFrom(src);
            map[sg] = go;
            map[src] = go.transform;
            foreach (Component c in sg.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.AddComponentRaw(nc);
                map[c] = nc;
                comps.Add((c, nc));
            }
            foreach (Transform child in src.m_Children)
            {
                if (child.m_GameObject.m_Destroyed) continue;
                GameObject cg = CloneTree(child, map, comps, made);
                cg.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cg.transform);
            }
            return go;
        }

        static Object CloneAsset(Object original)
        {
            Object copy = original is Material mat ? new Material(mat) : original.CloneObject();
            CopySerializedFields(original, copy, o => o, IsOdin(original.GetType()), 0);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        internal static bool IsOdin(Type t)
        {
            for (; t != null; t = t.BaseType)
            {
                if (t.Namespace == "Sirenix.OdinInspector" && t.Name.StartsWith("Serialized")) return true;
            }
            return false;
        }

        static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (f.IsPublic) return true;
            return f.IsDefined(typeof(SerializeField), true);
        }

        static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
            }
        }

        internal static bool IsSystemType(Type t)
        {
            string ns = t.Namespace ?? "";
            return ns == "System" || ns.StartsWith("System.") || ns.StartsWith("Microsoft.");
        }

        // the types Unity's serializer keeps
        internal static bool IsUnitySerializable(Type t, bool allowCollection = true)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsUnitySerializable(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return allowCollection && IsUnitySerializable(t.GetGenericArguments()[0], false);
            if (IsSystemType(t) || t.IsAbstract || t.IsInterface || t.IsPointer || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsSerializable;
        }

        internal static void CopySerializedFields(object src, object dst, Func<object, object> remap, bool odin, int depth)
        {
            foreach (FieldInfo f in AllFields(src.GetType()))
            {
                if (!IsSerializedField(f)) continue;
                if (!odin && !IsUnitySerializable(f.FieldType)) continue;
                f.SetValue(dst, CopyValue(f.GetValue(src), remap, odin, depth + 1));
            }
        }

        static object CopyValue(object v, Func<object, object> remap, bool odin, int depth)
        {
            // A null field of a serializable class type stays null in the clone in this stub,
            // while Unity's serializer writes a default-constructed instance in its place, so in
            // Unity the clone gets a fresh object there.
            if (v == null) return null;
            if (v is Object) return remap(v);
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is IInstantiateCopy ic) return ic.CopyForInstantiate(remap);
            if (depth > MaxDepth) return null;
            if (v is Array arr)
            {
                Array na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), remap, odin, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList nl = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) nl.Add(CopyValue(e, remap, odin, depth + 1));
                return nl;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                IDictionary nd = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in (IDictionary)v) nd[CopyValue(e.Key, remap, odin, depth + 1)] = CopyValue(e.Value, remap, odin, depth + 1);
                return nd;
            }
            if (IsSystemType(t)) return v;
            if (!(t.IsSerializable)) return odin ? v : null;
            object copy = t.IsValueType ? Activator.CreateInstance(t) : CreateInstance(t);
            CopySerializedFields(v, copy, remap, odin, depth);
            return copy;
        }

        internal static object CreateInstance(Type t)
        {
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }
    }
}
