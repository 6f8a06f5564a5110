// Part of the engine stand-in: the serialized-field rules and Instantiate's deep clone of a GameObject tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        internal const int MaxDepth = 10;
        private static readonly Dictionary<Type, FieldInfo[]> s_Cache = new Dictionary<Type, FieldInfo[]>();

        // Public or [SerializeField] instance fields of a serializable type, base classes first.
        internal static FieldInfo[] Of(Type type)
        {
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(type, out FieldInfo[] cached))
                    return cached;
                List<Type> chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                    chain.Insert(0, t);
                List<FieldInfo> fields = new List<FieldInfo>();
                foreach (Type t in chain)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType, true))
                            fields.Add(f);
                return s_Cache[type] = fields.ToArray();
            }
        }

        internal static bool IsSerializable(Type type, bool allowCollection)
        {
            if (type.IsPrimitive)
                return type != typeof(IntPtr) && type != typeof(UIntPtr);
            if (type == typeof(string) || type.IsEnum || typeof(Object).IsAssignableFrom(type))
                return true;
            if (type.IsArray)
                return allowCollection && type.GetArrayRank() == 1 && IsSerializable(type.GetElementType(), false);
            if (IsList(type))
                return allowCollection && IsSerializable(type.GetGenericArguments()[0], false);
            return type.IsDefined(typeof(SerializableAttribute), false) && !type.IsAbstract && !type.IsInterface && !type.ContainsGenericParameters
                && !typeof(Delegate).IsAssignableFrom(type) && type.Assembly != typeof(object).Assembly;
        }

        // As the serializer does for a new component: serialized strings, lists, arrays and plain classes are never null.
        internal static void FillNulls(object target, int depth)
        {
            if (depth > MaxDepth)
                return;
            foreach (FieldInfo f in Of(target.GetType()))
            {
                Type t = f.FieldType;
                if (f.GetValue(target) != null || t.IsValueType || typeof(Object).IsAssignableFrom(t))
                    continue;
                object value = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : New(t);
                f.SetValue(target, value);
                if (!t.IsArray && !IsList(t) && t != typeof(string))
                    FillNulls(value, depth + 1);
            }
        }

        internal static bool IsList(Type type) { return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>); }

        internal static Type ElementType(Type type) { return type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0]; }

        internal static object New(Type type)
        {
            if (type.IsValueType)
                return Activator.CreateInstance(type);
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
        }
    }

    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!original)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<Component> sources = new List<Component>();
            GameObject clone = CloneTree(source, null, map, sources);
            clone.name = source.name + "(Clone)";
            foreach (Component c in sources)
                foreach (FieldInfo f in SerializedFields.Of(c.GetType()))
                    f.SetValue(map[c], Copy(f.GetValue(c), f.FieldType, map, 0));
            Transform t = clone.m_Transform;
            if (position.HasValue)
            {
                t.SetParent(parent, false);
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (parent == null || instantiateInWorldSpace)
            {
                t.position = source.m_Transform.position;
                t.rotation = source.m_Transform.rotation;
                t.SetParent(parent, true);
            }
            else
                t.SetParent(parent, false);
            if (clone.activeInHierarchy)
                EngineHost.ActiveChanged(clone, true);
            return original is GameObject ? clone : map[original];
        }

        // Components are created by type without messages; their fields are copied once the whole tree exists.
        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> sources)
        {
            GameObject clone = new GameObject(source.name);
            clone.m_ActiveSelf = source.m_ActiveSelf;
            clone.tag = source.tag;
            clone.layer = source.layer;
            map[source] = clone;
            Transform st = source.m_Transform;
            Transform ct = clone.m_Transform;
            if (st is RectTransform rect)
            {
                RectTransform crect = clone.AddComponent<RectTransform>();
                crect.CopyRect(rect);
                ct = crect;
            }
            ct.m_LocalPosition = st.m_LocalPosition;
            ct.m_LocalRotation = st.m_LocalRotation;
            ct.m_LocalScale = st.m_LocalScale;
            map[st] = ct;
            if (parent != null)
            {
                ct.m_Parent = parent;
                parent.m_Children.Add(ct);
            }
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || !c)
                    continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = clone;
                if (c is Behaviour b)
                    ((Behaviour)copy).m_Enabled = b.m_Enabled;
                clone.m_Components.Add(copy);
                EngineHost.Register(copy);
                map[c] = copy;
                sources.Add(c);
            }
            foreach (Transform child in st.m_Children)
                CloneTree(child.m_GameObject, ct, map, sources);
            return clone;
        }

        // References into the cloned tree point to the clones; serializable classes, lists and arrays are copied deep.
        private static object Copy(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            // A null string, list, array or serializable-class value is copied as null in this
            // stub, unlike Unity, whose Instantiate copies through serialization and gives an
            // empty string, an empty list or array, or a new instance in its place.
            if (value == null || type.IsPrimitive || type.IsEnum || type == typeof(string))
                return value;
            if (value is Object obj)
                return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
            if (depth >= SerializedFields.MaxDepth)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                Array source = (Array)value;
                Array array = Array.CreateInstance(element, source.Length);
                for (int i = 0; i < source.Length; i++)
                    array.SetValue(Copy(source.GetValue(i), element, map, depth + 1), i);
                return array;
            }
            if (SerializedFields.IsList(type))
            {
                Type element = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                    list.Add(Copy(item, element, map, depth + 1));
                return list;
            }
            object copy = SerializedFields.New(type);
            foreach (FieldInfo f in SerializedFields.Of(type))
                f.SetValue(copy, Copy(f.GetValue(value), f.FieldType, map, depth + 1));
            return copy;
        }
    }
}
