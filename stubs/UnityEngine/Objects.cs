// Stand-in of the Unity engine for this project: objects, components, behaviours and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name;

    /// <summary>
    /// Removal here is immediate and only for GameObjects, so a component passed in is ignored;
    /// Unity removes components too, and destroys objects only after the current frame's updates.
    /// </summary>
    public static void Destroy(Object obj) => (obj as GameObject)?.Remove();

    // Copies the hierarchy and its components' fields (not a script's engine state); references
    // into the hierarchy point to the copy's own parts.
    public static GameObject Instantiate(GameObject original)
    {
        var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        var copy = original.Copy(null, map);
        foreach (var (from, to) in map.Where(p => p.Key is Component && !(p.Key is Transform)))
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
                if (t != typeof(MonoBehaviour))
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var value = f.GetValue(from);
                        f.SetValue(to, value != null && map.TryGetValue(value, out var mapped) ? mapped : value);
                    }
        return copy;
    }
}

public class GameObject : Object
{
    internal static readonly List<GameObject> all = new List<GameObject>();
    internal readonly List<Component> components = new List<Component>();
    public string tag = "Untagged";
    public bool activeSelf { get; private set; } = true;
    public Transform transform { get; }

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        all.Add(this);
    }

    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value)
    {
        activeSelf = value;
        Host.Sync(this);
    }

    public T AddComponent<T>() where T : Component, new()
    {
        // Only attaches the component; Unity also runs Awake on a script added to an active object
        // before AddComponent returns.
        var component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

    public T GetComponentInChildren<T>() where T : Component =>
        !activeInHierarchy ? null : GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);

    public static GameObject FindGameObjectWithTag(string tag) => all.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);

    internal GameObject Copy(Transform parent, Dictionary<object, object> map)
    {
        // The copy keeps the original name; Unity's Instantiate appends "(Clone)" to it.
        var copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
        copy.transform.parent = parent;
        copy.transform.position = transform.position;
        map[this] = copy;
        foreach (var c in components.Where(c => !(c is Transform)))
        {
            var component = (Component)Activator.CreateInstance(c.GetType());
            component.gameObject = copy;
            copy.components.Add(component);
            map[c] = component;
        }
        foreach (var child in transform.children)
            child.gameObject.Copy(copy.transform, map);
        return copy;
    }

    internal void Remove()
    {
        SetActive(false);
        foreach (var child in transform.children.ToList())
            child.gameObject.Remove();
        all.Remove(this);
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public bool CompareTag(string tag) => gameObject.tag == tag;
    public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
}

// Position only: no rotation or scale.
public class Transform : Component
{
    private Vector3 local;
    private Transform parentTransform;
    internal readonly List<Transform> children = new List<Transform>();

    public Vector3 position
    {
        get => parentTransform == null ? local : parentTransform.position + local;
        set => local = parentTransform == null ? value : value - parentTransform.position;
    }

    public Transform parent
    {
        get => parentTransform;
        set
        {
            var world = position;
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
            position = world;
        }
    }

    public Transform GetChild(int index) => children[index];
    public void Translate(Vector3 translation) => position += translation;
}

public class Behaviour : Component { public bool enabled = true; }

public class MonoBehaviour : Behaviour
{
    internal bool awoken, started, live;

    // Calls a message such as Update, private or not, if the script has it.
    internal void Call(string message, params object[] args) =>
        GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        var coroutine = new Coroutine { owner = this, routine = routine };
        Host.coroutines.Add(coroutine);
        coroutine.Step();
        return coroutine;
    }

    public void StopCoroutine(IEnumerator routine) => Host.coroutines.RemoveAll(c => c.routine == routine);
    public void StopAllCoroutines() => Host.coroutines.RemoveAll(c => c.owner == this);
}

public class Coroutine
{
    internal MonoBehaviour owner;
    internal IEnumerator routine;
    internal float until;

    // Runs to the next yield: null waits one frame, WaitForSeconds that much game time.
    internal void Step()
    {
        if (routine.MoveNext())
            until = Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0.001f);
        else
            Host.coroutines.Remove(this);
    }
}

public class WaitForSeconds
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public class SerializeField : Attribute { }
public class HideInInspector : Attribute { }
