// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform): plain objects in a hierarchy, with no scenes, frames or rendering.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

/// <summary>
/// Unity's object model as in-memory lists, with no scene or frames; only Awake is ever called, and
/// only by AddComponent.
/// </summary>
public class Object
{
    public virtual string name { get; set; }

    /// <summary>Copies the original's whole GameObject, components and children, under parent.</summary>
    public static T Instantiate<T>(T original, Transform parent) where T : Component
    {
        var copy = CopyOf(original.gameObject);
        copy.transform.parent = parent;
        return (T)copy.Components[original.gameObject.Components.IndexOf(original)];
    }

    public static void DestroyImmediate(Object obj)
    {
        // Only components are accepted; a GameObject throws here, unlike Unity, which destroys it.
        var component = (Component)obj;
        component.gameObject.Components.Remove(component);
    }

    private static GameObject CopyOf(GameObject original)
    {
        var copy = new GameObject(original.name) { activeSelf = original.activeSelf };
        foreach (var component in original.Components.Skip(1))
        {
            // A shallow MemberwiseClone with no Awake, unlike Unity, which runs Awake on an active
            // copy and repoints references inside the copied hierarchy to the copies.
            var clone = (Component)component.MemberwiseClone();
            clone.gameObject = copy;
            copy.Components.Add(clone);
        }

        foreach (var child in original.transform.Children)
        {
            CopyOf(child.gameObject).transform.parent = copy.transform;
        }

        return copy;
    }
}

public class GameObject : Object
{
    internal readonly List<Component> Components = new();

    public GameObject(string name)
    {
        this.name = name;
        Components.Add(new Transform { gameObject = this });
    }

    public Transform transform => (Transform)Components[0];

    public bool activeSelf { get; internal set; } = true;

    internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value) => activeSelf = value;

    /// <summary>Adds the component and runs its Awake, as the engine does.</summary>
    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        Components.Add(component);
        typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
        return component;
    }

    public T[] GetComponentsInChildren<T>(bool includeInactive)
    {
        if (!includeInactive && !activeSelf) return [];

        return Components.OfType<T>()
            .Concat(transform.Children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>(includeInactive)))
            .ToArray();
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }

    public Transform transform => gameObject.transform;

    public override string name
    {
        get => gameObject.name;
        set => gameObject.name = value;
    }

    public T GetComponentInChildren<T>(bool includeInactive) =>
        gameObject.GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

    public T GetComponentInParent<T>()
    {
        for (var at = transform; at != null; at = at.parent)
        {
            var found = at.gameObject.Components.OfType<T>().FirstOrDefault();
            if (found != null) return found;
        }

        return default;
    }
}

public class Behaviour : Component
{
    public bool enabled { get; set; } = true;
}

public class MonoBehaviour : Behaviour
{
}

public class Transform : Component
{
    private Transform _parent;

    internal readonly List<Transform> Children = new();

    public Transform parent
    {
        get => _parent;
        set
        {
            _parent?.Children.Remove(this);
            _parent = value;
            _parent?.Children.Add(this);
        }
    }

    public int GetSiblingIndex() => _parent?.Children.IndexOf(this) ?? 0;

    public void SetSiblingIndex(int index)
    {
        _parent.Children.Remove(this);
        _parent.Children.Insert(index, this);
    }

    public bool IsChildOf(Transform other) => this == other || (_parent != null && _parent.IsChildOf(other));
}
