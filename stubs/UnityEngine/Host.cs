// Stand-in of the Unity engine for this project: frames, plain physics and input.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

// Not Unity's own: what the example and the tests use to give scenes, press input, run frames and
// read the scene.
public static class Host
{
    public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
    public static IEnumerable<GameObject> Objects => GameObject.all;
    public static string Trigger(Animator animator) => animator.trigger;
    public static void Click(float y) { Input.mousePosition = new Vector3(0, y, 0); Input.mouse = true; }
    public static void Cancel() => Input.cancel = true;

    internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
    private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

    // One frame of 0.02 s: Awake, OnEnable and Start as due, physics, Update, then coroutines.
    public static void Frame()
    {
        Time.frames++;
        foreach (var root in GameObject.all.Where(g => g.transform.parent == null).ToList())
            Sync(root);
        foreach (var b in Behaviours().Where(b => !b.started))
            if (b.live)
            {
                b.started = true;
                b.Call("Start");
            }
        Physics();
        foreach (var b in Behaviours())
            if (b.live && b.started)
                b.Call("Update");
        foreach (var c in coroutines.ToList())
            if (coroutines.Contains(c) && Time.time >= c.until - 0.001f)
                c.Step();
        Input.mouse = Input.cancel = false;
    }

    private static List<MonoBehaviour> Behaviours() => GameObject.all.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

    // Wakes and enables the scripts of a hierarchy that became active; stops those that did not.
    internal static void Sync(GameObject go)
    {
        foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
        {
            bool live = go.activeInHierarchy && b.enabled;
            if (live == b.live)
                continue;
            b.live = live;
            if (!live)
                b.StopAllCoroutines();
            else
            {
                if (!b.awoken)
                    b.Call("Awake");
                b.awoken = true;
                b.Call("OnEnable");
            }
        }
        foreach (var child in go.transform.children.ToList())
            Sync(child.gameObject);
    }

    private static void Physics()
    {
        var colliders = GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<BoxCollider>()).ToList();
        foreach (var body in colliders.Select(c => c.GetComponent<Rigidbody>()).Where(b => b != null).Distinct().ToList())
        {
            bool held = colliders.Any(below => body.gameObject.components.OfType<BoxCollider>().Any(above => Holds(below, above)));
            body.velocity = body.isKinematic || held ? 0 : body.velocity - 9.81f * Time.deltaTime;
            body.transform.position += new Vector3(0, body.velocity * Time.deltaTime, 0);
        }
        var now = new HashSet<(Collider, Collider)>();
        for (int i = 0; i < colliders.Count; i++)
            for (int j = i + 1; j < colliders.Count; j++)
                if ((colliders[i].isTrigger || colliders[j].isTrigger) && Root(colliders[i]) != Root(colliders[j]) && Overlap(colliders[i], colliders[j], true))
                    now.Add((colliders[i], colliders[j]));
        var (before, entered) = (touching, now.Except(touching).ToList());
        touching = now;
        entered.ForEach(p => Send("OnTriggerEnter", p));
        before.Except(now).Where(p => p.Item1.gameObject.activeInHierarchy && p.Item2.gameObject.activeInHierarchy).ToList().ForEach(p => Send("OnTriggerExit", p));
    }

    private static Transform Root(Component c) => c.transform.parent == null ? c.transform : Root(c.transform.parent);

    // A solid collider holds up another whose bottom rests on its top.
    private static bool Holds(BoxCollider below, BoxCollider above) =>
        !below.isTrigger && !above.isTrigger && Root(below) != Root(above)
        && Math.Abs(below.Max.y - above.Min.y) < 0.01f && Overlap(below, above, false);

    // Whether two boxes overlap, not merely touch (across x and z only, unless withHeight).
    private static bool Overlap(BoxCollider a, BoxCollider b, bool withHeight)
    {
        Vector3 aMin = a.Min, aMax = a.Max, bMin = b.Min, bMax = b.Max;
        bool Across(float lowA, float highA, float lowB, float highB) => Math.Min(highA, highB) - Math.Max(lowA, lowB) > 0.0001f;
        return Across(aMin.x, aMax.x, bMin.x, bMax.x) && Across(aMin.z, aMax.z, bMin.z, bMax.z)
            && (!withHeight || Across(aMin.y, aMax.y, bMin.y, bMax.y));
    }

    // To the scripts of both objects, each told of the other's collider.
    private static void Send(string message, (Collider, Collider) pair)
    {
        foreach (var (self, other) in new[] { pair, (pair.Item2, pair.Item1) })
            foreach (var script in self.gameObject.components.OfType<MonoBehaviour>().Where(s => s.live))
                script.Call(message, other);
    }
}

public static class Time
{
    internal static int frames;
    /// <summary>
    /// Always 0.02 in this stub, unlike Unity, where deltaTime is the measured length of the last
    /// frame.
    /// </summary>
    public static float deltaTime => 0.02f;
    public static float time => frames * deltaTime;
}

public static class Input
{
    internal static bool mouse, cancel;
    public static Vector3 mousePosition;
    /// <summary>
    /// Only button 0 reports a press here, while Unity also reports buttons 1 and 2.
    /// </summary>
    public static bool GetMouseButtonDown(int button) => button == 0 && mouse;
    /// <summary>
    /// Any name but "Cancel" gives false here, where Unity reads buttons set in its input settings.
    /// </summary>
    public static bool GetButtonDown(string buttonName) => buttonName == "Cancel" && cancel;
}

/// <summary>
/// Fixed at 1920 here, unlike Unity, which gives the current screen height.
/// </summary>
public static class Screen { public static int height => 1920; }

public class Collider : Component { public bool isTrigger; }

// A box aligned to the axes around the object's position.
public class BoxCollider : Collider
{
    public Vector3 center;
    public Vector3 size = new Vector3(1, 1, 1);
    /// <summary>
    /// Ignores the transform's rotation and scale, which Unity's box collider takes into account.
    /// </summary>
    internal Vector3 Min => transform.position + center - size * 0.5f;
    internal Vector3 Max => transform.position + center + size * 0.5f;
}

public class Rigidbody : Component
{
    public bool isKinematic;
    internal float velocity;
}
