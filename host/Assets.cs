// The data assets: assets/<name>.json read into the Game.Data ScriptableObjects as Unity deserializes an
// asset (public and [SerializeField] fields, [Serializable] classes, lists and arrays). A reference to
// another asset is its name; art (sprites, audio clips, tiles, animator overrides) is a blank placeholder
// made once per name, and a prefab is looked up in Prefabs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Host
{
    public static class Assets
    {
        /// <summary>The prefabs the data names, filled by the scene builders before the data is loaded.</summary>
        public static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();

        // Every asset and placeholder by type and name, so a name always gives the same instance.
        static readonly Dictionary<string, UnityEngine.Object> s_Loaded = new Dictionary<string, UnityEngine.Object>();

        static string s_Folder;
        static RuntimeAnimatorController s_CharacterController;

        /// <summary>
        /// The base controller of every actor's animator override: layer 0 "Idle" (default), "Move", "Death",
        /// "Frozen"; layer 1 "None" (default) and "Attack", which returns to "None".
        /// </summary>
        public static RuntimeAnimatorController CharacterController
        {
            get
            {
                if (s_CharacterController == null)
                {
                    s_CharacterController = new RuntimeAnimatorController { name = "Character" }
                        .State("Idle", 0.5f).State("Move", 0.5f).State("Death", 0.5f).State("Frozen", 0.5f)
                        .State("None", 0.1f, 1).State("Attack", 0.3f, 1, "None")
                        .Trigger("Attack", "Attack", 1).Trigger("Die", "Death").Trigger("Death", "Death")
                        .Float("x").Float("y");
                }
                return s_CharacterController;
            }
        }

        /// <summary>Forgets every loaded asset, for a fresh world (UnityPlayer.Reset drops the prefabs they name).</summary>
        public static void Clear()
        {
            s_Loaded.Clear();
            Prefabs.Clear();
        }

        /// <summary>The data asset assets/name.json.</summary>
        public static T Load<T>(string name) where T : ScriptableObject
        {
            return (T)Load(typeof(T), name);
        }

        static ScriptableObject Load(Type type, string name)
        {
            string key = type.Name + "/" + name;
            if (s_Loaded.TryGetValue(key, out UnityEngine.Object loaded))
                return (ScriptableObject)loaded;

            ScriptableObject asset = ScriptableObject.CreateInstance(type);
            asset.name = name;
            s_Loaded[key] = asset;
            JObject json = JObject.Parse(File.ReadAllText(Path.Combine(Folder, name + ".json")));
            Populate(asset, json, typeof(ScriptableObject));
            return asset;
        }

        /// <summary>assets/ beside the running program, else the repository's assets/ above it.</summary>
        static string Folder
        {
            get
            {
                for (string dir = AppContext.BaseDirectory; s_Folder == null && dir != null; dir = Path.GetDirectoryName(dir))
                {
                    if (Directory.Exists(Path.Combine(dir, "assets")))
                        s_Folder = Path.Combine(dir, "assets");
                }
                return s_Folder ?? throw new DirectoryNotFoundException("assets/ not found above " + AppContext.BaseDirectory);
            }
        }

        /// <summary>Fills the serialized fields of target declared below baseType from json.</summary>
        static void Populate(object target, JObject json, Type baseType)
        {
            Dictionary<string, FieldInfo> fields = SerializedFields(target.GetType(), baseType);
            foreach (JProperty property in json.Properties())
            {
                if (!fields.TryGetValue(property.Name, out FieldInfo field))
                    throw new InvalidDataException($"{target.GetType().Name} has no serialized field {property.Name}");
                field.SetValue(target, Read(field.FieldType, property.Value));
            }
            // Unity never leaves a serialized list or class null.
            foreach (FieldInfo field in fields.Values)
            {
                if (field.GetValue(target) == null && IsNested(field.FieldType))
                    field.SetValue(target, Read(field.FieldType, IsList(field.FieldType) ? (JToken)new JArray() : new JObject()));
            }
        }

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized], of a serializable type.</summary>
        static Dictionary<string, FieldInfo> SerializedFields(Type type, Type baseType)
        {
            Dictionary<string, FieldInfo> fields = new Dictionary<string, FieldInfo>();
            for (; type != null && type != baseType; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsInitOnly
                        && !field.IsDefined(typeof(NonSerializedAttribute)) && IsSerializable(field.FieldType))
                        fields.Add(field.Name, field);
                }
            }
            return fields;
        }

        static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(UnityEngine.Object).IsAssignableFrom(type))
                return true;
            if (IsList(type))
                return IsSerializable(ElementType(type));
            return type.IsDefined(typeof(SerializableAttribute), false) && !typeof(IEnumerable).IsAssignableFrom(type);
        }

        static bool IsList(Type type)
        {
            return type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>));
        }

        static bool IsNested(Type type)
        {
            return !type.IsValueType && type != typeof(string) && !typeof(UnityEngine.Object).IsAssignableFrom(type);
        }

        static Type ElementType(Type type)
        {
            return type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
        }

        /// <summary>One value: a number, string, bool, enum (name or number), reference (name), list or class.</summary>
        static object Read(Type type, JToken token)
        {
            if (token.Type == JTokenType.Null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsEnum)
                return token.Type == JTokenType.String ? Enum.Parse(type, (string)token) : Enum.ToObject(type, (long)token);
            if (typeof(UnityEngine.Object).IsAssignableFrom(type))
                return Reference(type, (string)token);
            if (IsList(type))
            {
                Type element = ElementType(type);
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (JToken item in (JArray)token)
                    list.Add(Read(element, item));
                if (!type.IsArray)
                    return list;
                Array array = Array.CreateInstance(element, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            if (IsNested(type))
            {
                // Like Unity, a class without a parameterless constructor is made without calling one.
                object value = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
                Populate(value, (JObject)token, typeof(object));
                return value;
            }
            return token.ToObject(type);
        }

        /// <summary>The asset a field of the given type names: a data asset, a placeholder or a prefab.</summary>
        static UnityEngine.Object Reference(Type type, string name)
        {
            if (type == typeof(GameObject))
                return Prefabs[name];
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAssignableFrom(typeof(Tile)))
                return Load(type, name);

            string key = type.Name + "/" + name;
            if (s_Loaded.TryGetValue(key, out UnityEngine.Object placeholder))
                return placeholder;
            if (type == typeof(Sprite))
                placeholder = new Sprite(name);
            else if (type == typeof(AudioClip))
                placeholder = AudioClip.Create(name, (int)(ClipSeconds(name) * 44100), 1, 44100, false);
            else if (type.IsAssignableFrom(typeof(Tile)))
                placeholder = ScriptableObject.CreateInstance<Tile>();
            else if (type.IsAssignableFrom(typeof(AnimatorOverrideController)))
                placeholder = new AnimatorOverrideController(CharacterController);
            else
                throw new InvalidDataException($"no placeholder for {type.Name} {name}");
            placeholder.name = name;
            s_Loaded[key] = placeholder;
            return placeholder;
        }

        /// <summary>A clip's length by its folder: BGM loops of 30 s, 2 s jingles (ME), short sound effects.</summary>
        static float ClipSeconds(string name)
        {
            if (name.StartsWith("BGM/"))
                return 30f;
            if (name.StartsWith("ME/"))
                return 2f;
            return 0.3f;
        }
    }
}
