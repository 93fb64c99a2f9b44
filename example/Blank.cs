/*
 * Fills what a scene file would: every serialized field still empty after the scene builder set
 * its own gets a blank placeholder. GameObject and component fields get a child object named
 * after the field (carrying the component), art gets a blank asset, strings, arrays and lists get
 * Unity's empty values, and [Serializable] plain classes a new instance.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Blank
{
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    /// <summary>
    /// Fills the components under root; make may build a GameObject field's object itself (given
    /// the owner and the field's name) or return null for a blank one.
    /// </summary>
    public static void Fill(GameObject root, int depth, Func<Component, string, GameObject> make)
    {
        foreach (MonoBehaviour component in root.GetComponentsInChildren<MonoBehaviour>(true))
        {
            FillComponent(component, depth, make);
        }
    }

    static void FillComponent(object target, int depth, Func<Component, string, GameObject> make)
    {
        for (Type type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(Fields))
            {
                if (Serialized(field) && IsEmpty(field.GetValue(target)))
                {
                    object value = Make(field.FieldType, field.Name, target as Component, depth, make);
                    if (value != null)
                    {
                        field.SetValue(target, value);
                    }
                }
            }
        }
    }

    static bool Serialized(FieldInfo field)
    {
        return !field.IsInitOnly && !field.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(field.FieldType)
            && (field.IsPublic || field.IsDefined(typeof(SerializeField), false));
    }

    static bool IsEmpty(object value)
    {
        return value == null || (value is UnityEngine.Object o && o == null);
    }

    static object Make(Type type, string name, Component owner, int depth, Func<Component, string, GameObject> make)
    {
        if (type == typeof(string))
        {
            return "";
        }
        if (type.IsArray)
        {
            return Array.CreateInstance(type.GetElementType(), 0);
        }
        if (typeof(IList).IsAssignableFrom(type) && !type.IsAbstract)
        {
            return Activator.CreateInstance(type);
        }
        if (owner == null || depth <= 0)
        {
            return null;
        }
        if (type == typeof(GameObject) && make(owner, name) is GameObject made)
        {
            return made;
        }
        if (type == typeof(GameObject) || type == typeof(Transform) || (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract))
        {
            GameObject child = new GameObject(name);
            child.transform.parent = owner.transform;
            if (type == typeof(GameObject))
            {
                return child;
            }
            if (type == typeof(Transform))
            {
                return child.transform;
            }
            Component component = child.AddComponent(type);
            FillComponent(component, depth - 1, make);
            return component;
        }
        if (typeof(UnityEngine.Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
        {
            return Activator.CreateInstance(type);
        }
        if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
        {
            return Activator.CreateInstance(type);
        }
        return null;
    }
}
