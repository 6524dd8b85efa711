// Stand-in: not part of Unity's API. Instantiate's copy (see README): the hierarchy is copied, every
// component is created afresh (field initializers run), then the fields Unity serializes are copied:
// public and [SerializeField] fields of serializable types; [Serializable] classes/structs, arrays and
// List<T> by value; references to objects inside the copied hierarchy point at their copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const int MaxDepth = 10;

        internal static Object Clone(Object original, Transform parent)
        {
            if (!original)
                throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject;
            if (source == null && original is Component component)
                source = component.gameObject;
            if (source == null)
            {
                Object asset = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, asset, original.GetType(), map, 0);
                asset.name = original.name + "(Clone)";
                return asset;
            }

            GameObject root = CopyHierarchy(source, map);
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component)
                    CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, 0);
            }
            root.name = source.name + "(Clone)";
            if (parent != null)
            {
                root.transform.m_Parent = parent;
                parent.m_Children.Add(root.transform);
            }
            else
            {
                root.transform.localPosition = source.transform.position;
            }
            PlayerLoop.Refresh(root);
            return (Object)map[original];
        }

        private static GameObject CopyHierarchy(GameObject source, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(true);
            go.name = source.name;
            go.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = go;
            foreach (Component c in source.m_Components)
            {
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                go.m_Components.Add(copy);
                if (copy is Transform t)
                    go.m_Transform = t;
                map[c] = copy;
            }
            PlayerLoop.Register(go);
            foreach (Component c in go.m_Components)
                PlayerLoop.Register(c);
            foreach (Transform child in source.transform.m_Children)
            {
                GameObject childCopy = CopyHierarchy(child.gameObject, map);
                childCopy.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(childCopy.transform);
            }
            return go;
        }

        private static void CopyFields(object source, object target, Type type, Dictionary<object, object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(field))
                        field.SetValue(target, CopyValue(field.GetValue(source), field.FieldType, map, depth));
                }
            }
        }

        private static bool IsSerialized(FieldInfo field)
        {
            if (field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false))
                return false;
            if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false))
                return false;
            return IsSerializable(field.FieldType, true);
        }

        private static bool IsSerializable(Type type, bool allowCollection)
        {
            if (typeof(Object).IsAssignableFrom(type) || type.IsPrimitive || type.IsEnum || type == typeof(string))
                return true;
            if (type.IsArray)
                return allowCollection && type.GetArrayRank() == 1 && IsSerializable(type.GetElementType(), false);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return allowCollection && IsSerializable(type.GetGenericArguments()[0], false);
            if (type.IsAbstract || type.IsInterface || typeof(Delegate).IsAssignableFrom(type) || type.Assembly == typeof(object).Assembly)
                return false;
            return type.IsDefined(typeof(SerializableAttribute), false);
        }

        private static object CopyValue(object value, Type type, Dictionary<object, object> map, int depth)
        {
            if (value == null)
                return typeof(Object).IsAssignableFrom(type) ? null : Empty(type, map, depth);
            if (value is Object obj)
                return map.TryGetValue(obj, out object copy) ? copy : obj;
            if (type.IsPrimitive || type.IsEnum || type == typeof(string))
                return value;
            if (type.IsArray)
            {
                Array array = (Array)value;
                Type element = type.GetElementType();
                Array result = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++)
                    result.SetValue(CopyValue(array.GetValue(i), element, map, depth), i);
                return result;
            }
            if (value is IList list)
            {
                Type element = type.GetGenericArguments()[0];
                IList result = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                    result.Add(CopyValue(item, element, map, depth));
                return result;
            }
            // Unity warns when the serialization depth limit is exceeded; this stub gives null
            // without a warning.
            if (depth >= MaxDepth)
                return null;
            object instance = New(type);
            CopyFields(value, instance, type, map, depth + 1);
            return instance;
        }

        // What Unity's serializer makes of a null: "" for a string, an empty array or list, a new instance of a class.
        private static object Empty(Type type, Dictionary<object, object> map, int depth)
        {
            if (type == typeof(string))
                return "";
            if (type.IsArray)
                return Array.CreateInstance(type.GetElementType(), 0);
            if (typeof(IList).IsAssignableFrom(type))
                return Activator.CreateInstance(type);
            if (depth >= MaxDepth)
                return null;
            object instance = New(type);
            CopyFields(instance, instance, type, map, depth + 1);
            return instance;
        }

        private static object New(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                return RuntimeHelpers.GetUninitializedObject(type);
            return Activator.CreateInstance(type, true);
        }
    }
}
