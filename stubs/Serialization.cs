// Stand-in for Unity's serialization (UnityEngine): the defaults a component or ScriptableObject
// made in code gets, and Instantiate's copy of serialized fields with references remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Copies and defaults serialized fields the way Unity's serializer and Instantiate do, using
    /// reflection. Cloner first rebuilds the whole GameObject tree with empty components, recording
    /// each original-to-copy pair in one map. Only then are fields copied through that map, so
    /// references into the cloned tree point at the copies while references outside it stay shared.
    /// Script components get their serialized fields copied and then normalized. The stub's own
    /// engine components copy nearly every field.
    /// </summary>
    internal static class Serialization
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;

        static bool IsEngineType(Type t) => t.Assembly == engine;

        static bool IsCustom(Type t) => !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !IsEngineType(t) && t.Assembly != typeof(object).Assembly
            && t.IsDefined(typeof(SerializableAttribute), false);

        static Type ElementType(Type t)
        {
            if (t.IsArray && t.GetArrayRank() == 1)
                return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return t.GetGenericArguments()[0];
            return null;
        }

        static bool IsSerializableValue(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsValueType && IsEngineType(t)) || IsCustom(t);
        }

        static bool IsSerializableType(Type t)
        {
            Type e = ElementType(t);
            return e != null ? IsSerializableValue(e) && ElementType(e) == null : IsSerializableValue(t);
        }

        // Public or [SerializeField] fields of serializable types, from the type up to the engine's base classes.
        static List<FieldInfo> SerializedFields(Type type)
        {
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsEngineType(t) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                    if (!f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        && IsSerializableType(f.FieldType))
                        list.Add(f);
            return list;
        }

        // Engine components copy their whole state, but for the object model's own bookkeeping.
        static List<FieldInfo> EngineFields(Type type)
        {
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                    if (!f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        list.Add(f);
            return list;
        }

        // Null strings become "", null lists and arrays empty, null serializable classes new, as Unity does.
        internal static void Normalize(object obj)
        {
            foreach (FieldInfo f in SerializedFields(obj.GetType()))
            {
                object v = f.GetValue(obj);
                object n = NormalizeValue(v, f.FieldType);
                if (!ReferenceEquals(v, n) || (f.FieldType.IsValueType && IsCustom(f.FieldType)))
                    f.SetValue(obj, n);
            }
        }

        static object NormalizeValue(object v, Type t)
        {
            if (t == typeof(string))
                return v ?? "";
            if (v == null)
            {
                if (t.IsArray)
                    return Array.CreateInstance(t.GetElementType(), 0);
                if (ElementType(t) != null || (IsCustom(t) && !t.IsValueType))
                    v = Activator.CreateInstance(t, true);
                else
                    return null;
            }
            if (IsCustom(t))
                Normalize(v);
            return v;
        }

        internal static object Copy(object v, Dictionary<object, object> map)
        {
            if (v == null)
                return null;
            if (v is Object o)
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || (t.IsValueType && IsEngineType(t)))
                return v;
            if (t.IsArray)
            {
                Array src = (Array)v;
                Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++)
                    dst.SetValue(Copy(src.GetValue(i), map), i);
                return dst;
            }
            if (v is IList list && t.IsGenericType)
            {
                IList dst = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                    dst.Add(Copy(item, map));
                return dst;
            }
            if (IsCustom(t))
            {
                object dst = Activator.CreateInstance(t, true);
                CopySerialized(v, dst, map);
                return dst;
            }
            return v;
        }

        static void CopySerialized(object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
                f.SetValue(dst, Copy(f.GetValue(src), map));
        }

        internal static void CopyComponent(Component src, Component dst, Dictionary<object, object> map)
        {
            if (src is Behaviour b)
                ((Behaviour)dst).enabledFlag = b.enabledFlag;
            if (IsEngineType(src.GetType()))
            {
                foreach (FieldInfo f in EngineFields(src.GetType()))
                {
                    object v = f.GetValue(src);
                    if (v is ICollection && !(v is IList))
                        continue;
                    f.SetValue(dst, Copy(v, map));
                }
            }
            else
            {
                CopySerialized(src, dst, map);
                Normalize(dst);
            }
        }
    }

    internal static class Cloner
    {
        internal static GameObject Clone(GameObject original, Transform parent, bool keepLocal)
        {
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<(Component, Component)> pairs = new List<(Component, Component)>();
            GameObject root = CloneObject(original, map, pairs);
            root.name = original.name + "(Clone)";
            foreach ((Component src, Component dst) in pairs)
                Serialization.CopyComponent(src, dst, map);

            Transform rt = root.transform;
            if (!keepLocal || parent == null)
            {
                rt.localPosition = original.transform.position;
                rt.localRotation = original.transform.rotation;
                rt.localScale = original.transform.lossyScale;
            }
            bool wasBuilding = Host.building;
            Host.building = true;
            Host.roots.Add(root);
            if (parent != null)
                rt.SetParent(parent, !keepLocal);
            Host.building = wasBuilding;
            Host.Refresh(root);
            return root;
        }

        static GameObject CloneObject(GameObject original, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            Transform ot = original.transform;
            GameObject go = new GameObject(original.name, ot is RectTransform, false);
            Host.allObjects.Add(go);
            go.tag = original.tag;
            go.layer = original.layer;
            go.activeSelfFlag = original.activeSelfFlag;
            map[original] = go;
            map[ot] = go.transform;
            go.transform.localPosition = ot.localPosition;
            go.transform.localRotation = ot.localRotation;
            go.transform.localScale = ot.localScale;
            if (ot is RectTransform ort)
                ((RectTransform)go.transform).sizeDelta = ort.sizeDelta;

            foreach (Component c in original.components)
            {
                if (c is Transform || c.destroyed)
                    continue;
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(nc);
                map[c] = nc;
                pairs.Add((c, nc));
            }
            foreach (Transform child in ot.children)
            {
                GameObject cg = CloneObject(child.gameObject, map, pairs);
                cg.transform.parentTransform = go.transform;
                go.transform.children.Add(cg.transform);
            }
            return go;
        }
    }
}
