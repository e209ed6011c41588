// Stand-in for the Unity engine, not Unity's code: time, input, screen, physics, and the frame the host runs.
using System;
using System.Collections.Generic;
using System.Linq;
using N = System.Numerics;

namespace UnityEngine;

public static class Time { public static float time, deltaTime, timeScale = 1; }

public static class Input
{
    public static Vector3 mousePosition;
    public static readonly HashSet<KeyCode> held = new();
    internal static HashSet<KeyCode> heldLastFrame = new();

    public static bool GetKey(KeyCode key) => held.Contains(key);
    public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !heldLastFrame.Contains(key);
}

public static class Screen { public static int width = 800, height = 600; }

public static class Cursor { public static bool visible = true; }

public struct RaycastHit
{
    public Vector3 point;
    public Rigidbody rigidbody;
}

public static class Physics
{
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
        Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

    // The nearest sphere on the mask's layers that the ray enters within maxDistance.
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
    {
        (hitInfo, bool hit) = (default, false);
        direction = direction.normalized;
        foreach (SphereCollider c in Engine.Active<SphereCollider>().Where(c => (layerMask >> c.gameObject.layer & 1) == 1))
        {
            N.Vector3 toCenter = (c.transform.position - origin).n;
            float along = N.Vector3.Dot(toCenter, direction.n);
            float enter = along - MathF.Sqrt(c.radius * c.radius - toCenter.LengthSquared() + along * along);
            // A miss gives NaN, which fails both comparisons.
            if (!(enter >= 0 && enter <= maxDistance)) continue;
            (maxDistance, hit) = (enter, true);
            hitInfo = new RaycastHit { point = origin + direction * enter, rigidbody = c.GetComponentInParent<Rigidbody>() };
        }
        return hit;
    }
}

// The host's side: the scenes, each as the code that builds it, the objects alive, and the frame.
public static class Engine
{
    public static readonly List<Action> Scenes = new();
    internal static readonly List<GameObject> objects = new();
    internal static readonly List<(Object obj, float time)> destroys = new();
    internal static int activeScene, pendingScene = -1;

    public static void Load(int buildIndex)
    {
        objects.Clear();
        destroys.Clear();
        (activeScene, pendingScene) = (buildIndex, -1);
        Scenes[buildIndex]();
    }

    public static void Frame(float seconds)
    {
        Time.deltaTime = seconds * Time.timeScale;
        Time.time += Time.deltaTime;
        AwakeAll();
        MonoBehaviour[] scripts = Active<MonoBehaviour>();
        // Only Awake, Update and LateUpdate run. Unlike Unity, this stub never calls Start,
        // FixedUpdate or OnEnable, and it sends no collision messages.
        foreach (MonoBehaviour s in scripts) s.Call("Update");
        foreach (MonoBehaviour s in scripts) s.Call("LateUpdate");
        // Bodies move by their velocities alone. Unlike Unity, where a Rigidbody falls under
        // gravity by default, no gravity is applied here.
        foreach (Rigidbody body in Active<Rigidbody>())
        {
            Vector3 w = body.angularVelocity;
            body.transform.position += body.velocity * Time.deltaTime;
            body.transform.rotation = new Quaternion(N.Quaternion.CreateFromAxisAngle(w.normalized.n, w.magnitude * Time.deltaTime)) * body.transform.rotation;
        }
        foreach ((Object obj, float time) due in destroys.Where(d => d.time <= Time.time).ToList())
        {
            destroys.Remove(due);
            if (due.obj is Component c) c.gameObject.components.Remove(c);
            else Remove((GameObject)due.obj);
        }
        Input.heldLastFrame = new(Input.held);
        if (pendingScene >= 0) Load(pendingScene);
    }

    public static T[] Active<T>() where T : Object => Object.FindObjectsByType<T>(FindObjectsInactive.Exclude, FindObjectsSortMode.None);

    internal static void AwakeAll()
    {
        foreach (MonoBehaviour s in Active<MonoBehaviour>().Where(s => !s.awoken))
        {
            s.awoken = true;
            s.Call("Awake");
        }
    }

    private static void Remove(GameObject g)
    {
        g.transform.parent?.children.Remove(g.transform);
        objects.Remove(g);
        foreach (Transform child in g.transform.children.ToList()) Remove(child.gameObject);
    }
}
