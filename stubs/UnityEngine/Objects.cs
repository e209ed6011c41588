// Stand-in for the Unity engine, not Unity's code: the objects, components and transform tree the game's scripts call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    internal const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    public string name;

    // Clones the hierarchy and its serialized fields, pointing references into it at the clone's own parts.
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        var map = new Dictionary<Object, Object>();
        GameObject clone = Copy(original, null, map);
        foreach ((Object from, Object to) in map.Where(p => p.Value is Component))
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared).Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))))
                {
                    object value = f.GetValue(from);
                    f.SetValue(to, value is Object o && map.TryGetValue(o, out Object own) ? own : value);
                }
            }
        }
        clone.transform.position = position;
        clone.transform.rotation = rotation;
        Engine.AwakeAll();
        return clone;
    }

    private static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> map)
    {
        // The clone keeps the original's name, unlike Unity, which appends "(Clone)".
        var clone = new GameObject(original.name) { layer = original.layer };
        clone.SetActive(original.activeSelf);
        clone.transform.SetParent(parent, false);
        map[original] = clone;
        map[original.transform] = clone.transform;
        foreach (Component c in original.components.Skip(1)) map[c] = clone.AddComponent(c.GetType());
        foreach (Transform child in original.transform.children) Copy(child.gameObject, clone.transform, map);
        return clone;
    }

    // At the end of the frame, t seconds on.
    public static void Destroy(Object obj, float t = 0) => Engine.destroys.Add((obj, Time.time + t));

    public static T[] FindObjectsByType<T>(FindObjectsInactive inactive, FindObjectsSortMode sortMode) where T : Object =>
        Engine.objects.Where(g => inactive == FindObjectsInactive.Include || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
}

public class GameObject : Object
{
    internal readonly List<Component> components = new();
    public int layer;

    public GameObject(string name)
    {
        this.name = name;
        AddComponent<Transform>();
        Engine.objects.Add(this);
    }

    public bool activeSelf { get; private set; } = true;
    public bool activeInHierarchy => activeSelf && (transform.parent?.gameObject.activeInHierarchy ?? true);
    public Transform transform => (Transform)components[0];

    /// <summary>
    /// No OnEnable or OnDisable is sent, unlike Unity.
    /// </summary>
    public void SetActive(bool value) => activeSelf = value;

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type componentType)
    {
        // No Awake is called here, unlike Unity, which awakes a script added to an active object
        // at once. The script waits for the next frame or for an Instantiate.
        var c = (Component)Activator.CreateInstance(componentType);
        c.gameObject = this;
        components.Add(c);
        return c;
    }

    public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

    public T GetComponentInParent<T>() where T : class => GetComponent<T>() ?? transform.parent?.gameObject.GetComponentInParent<T>();
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

    public T GetComponentInParent<T>() where T : class => gameObject.GetComponentInParent<T>();

    /// <summary>
    /// Inactive children are searched too, unlike Unity's default, which skips inactive objects.
    /// </summary>
    public T GetComponentInChildren<T>() where T : class => GetComponent<T>() ?? transform.children.Select(c => c.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
}

public class Behaviour : Component { }

public class MonoBehaviour : Behaviour
{
    internal bool awoken;

    // Calls Awake, Update or LateUpdate, private or declared in a base class.
    internal void Call(string method)
    {
        for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
        {
            if (t.GetMethod(method, Declared, Type.EmptyTypes) is MethodInfo m)
            {
                m.Invoke(this, null);
                return;
            }
        }
    }
}

public class Transform : Component
{
    internal readonly List<Transform> children = new();
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;

    public Transform parent { get; private set; }
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];

    public void SetParent(Transform parent, bool worldPositionStays)
    {
        (Vector3 p, Quaternion r) = (position, rotation);
        this.parent?.children.Remove(this);
        this.parent = parent;
        parent?.children.Add(this);
        if (worldPositionStays) (position, rotation) = (p, r);
    }

    public Vector3 position
    {
        get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
        set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
    }

    public Quaternion rotation
    {
        get => parent == null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
    }

    public Vector3 localEulerAngles
    {
        get => localRotation.eulerAngles;
        set => localRotation = Quaternion.Euler(value.x, value.y, value.z);
    }

    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 right => rotation * Vector3.right;
    public Vector3 up => rotation * Vector3.up;

    public void LookAt(Vector3 worldPosition, Vector3 worldUp) => rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
}

// In Unity it takes the Transform's place; here it sits beside it, holding the 2D layout.
public class RectTransform : Component
{
    public Vector2 anchoredPosition, sizeDelta;
    public Rect rect => new() { width = sizeDelta.x };
}

public class Rigidbody : Component { public Vector3 velocity, angularVelocity; }

public class SphereCollider : Component { public float radius = 0.5f; }

public class Camera : Behaviour
{
    // Through a 60° vertical field of view.
    public Ray ScreenPointToRay(Vector3 pos)
    {
        float tan = MathF.Tan(30 * Quaternion.Deg);
        var view = new Vector3((pos.x / Screen.width * 2 - 1) * tan * Screen.width / Screen.height, (pos.y / Screen.height * 2 - 1) * tan, 1);
        return new Ray(transform.position, transform.rotation * view);
    }
}

public class MeshRenderer : Component { }

public class TrailRenderer : Component { }

public class HeaderAttribute(string header) : Attribute { public readonly string header = header; }

public class SerializeField : Attribute { }

public class RequireComponent(Type type) : Attribute { public readonly Type type = type; }

public enum FindObjectsInactive { Exclude, Include }

public enum FindObjectsSortMode { None }

public enum KeyCode { A, D, S, W, Escape, Mouse0 }
