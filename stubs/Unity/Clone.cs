// Stand-in for Unity's Instantiate: copies a GameObject hierarchy with every component, remapping references into it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal class Cloner
    {
        private readonly Dictionary<Object, Object> map = new Dictionary<Object, Object>();
        private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            GameObject source = original is GameObject g ? g : original is Component c ? c.gameObject : null;
            if (source == null)
            {
                var copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
                new Cloner().CopyFields(original, copy, original.GetType(), typeof(object), true);
                return copy;
            }
            var cloner = new Cloner();
            GameObject root = cloner.Shell(source);
            root.name = source.name + "(Clone)";
            if (parent != null) root.transform.SetParent(parent, worldPositionStays);
            cloner.Fill(source);
            if (root.activeInHierarchy) root.ActivationChanged(true);
            return cloner.map[original];
        }

        // Creates the objects and components of the copy, inactive in effect until Fill has copied the values.
        GameObject Shell(GameObject source)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            copy.SetActiveSilently(false);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var cc = (Component)RuntimeHelpers.GetUninitializedObject(c.GetType());
                ConstructorInfo ctor = c.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                ctor?.Invoke(cc, null);
                cc.gameObject = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject cc = Shell(child.gameObject);
                cc.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        void Fill(GameObject source)
        {
            var copy = (GameObject)map[source];
            copy.layer = source.layer;
            copy.tag = source.tag;
            Transform t = source.transform, ct = copy.transform;
            CopyFields(t, ct, t.GetType(), typeof(Component), true);
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var cc = (Component)map[c];
                bool engine = c.GetType().Assembly == typeof(Object).Assembly;
                CopyFields(c, cc, c.GetType(), engine ? typeof(Component) : typeof(MonoBehaviour), engine);
                if (c is Behaviour b) ((Behaviour)cc).SetEnabledSilently(b.enabled);
            }
            foreach (Transform child in source.transform.children) Fill(child.gameObject);
            copy.SetActiveSilently(source.activeSelf);
        }

        void CopyFields(object from, object to, Type type, Type stop, bool all)
        {
            for (Type ty = type; ty != null && ty != stop && ty != typeof(object); ty = ty.BaseType)
                foreach (FieldInfo f in ty.GetFields(Fields))
                {
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly && !all) continue;
                    bool serialized = all || f.IsPublic || f.IsDefined(typeof(SerializeField));
                    if (!serialized) continue;
                    object value = f.GetValue(from);
                    if (!all && !Serializable(f.FieldType, value)) continue;
                    f.SetValue(to, Copy(value, all));
                }
        }

        static bool Serializable(Type type, object value)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType) return true;
            if (typeof(Object).IsAssignableFrom(type) || typeof(UnityEventBase).IsAssignableFrom(type)) return true;
            if (type.IsArray) return Serializable(type.GetElementType(), null);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(type.GetGenericArguments()[0], null);
            return type.IsDefined(typeof(SerializableAttribute)) && !type.IsGenericType && type.Namespace?.StartsWith("System") != true;
        }

        object Copy(object value, bool shallow)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case UnityEventBase e: return e.CloneWith(Remap);
                case string _: return value;
                case Array a:
                    var arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(Copy(a.GetValue(i), shallow), i);
                    return arr;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var l = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) l.Add(Copy(item, shallow));
                    return l;
            }
            Type t = value.GetType();
            if (t.IsValueType || shallow || !Serializable(t, value)) return value;
            object copy = RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(value, copy, t, typeof(object), false);
            return copy;
        }

        // As Unity's serializer does for a new component: serialized fields left null get an empty value.
        internal static void InitSerialized(Component c)
        {
            for (Type t = c.GetType(); t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    Type ft = f.FieldType;
                    if (f.GetValue(c) != null || (f.Attributes & FieldAttributes.NotSerialized) != 0 || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                    if (ft == typeof(string)) f.SetValue(c, "");
                    else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (!typeof(Object).IsAssignableFrom(ft) && Serializable(ft, null) && !ft.IsValueType && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) f.SetValue(c, Activator.CreateInstance(ft, true));
                }
        }

        internal object Remap(object target) => target is Object o && map.TryGetValue(o, out Object mapped) ? mapped : target;
    }
}
