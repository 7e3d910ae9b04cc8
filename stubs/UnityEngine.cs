// Stand-in for the Unity engine, not the engine: only the members that src/ and the start call,
// written from those calls. What the engine is not rebuilt for (animation, sound, physics) is plain.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine;

public enum Space { World, Self }
public enum ForceMode { Impulse }
public enum KeyCode { W, A, D, LeftShift, Space, Escape }

public struct Vector3
{
    // Variables:
    public float x, y, z;

    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

    public static Vector3 forward => new Vector3(0f, 0f, 1f);
    public static Vector3 back => new Vector3(0f, 0f, -1f);
    public static Vector3 up => new Vector3(0f, 1f, 0f);
    public static Vector3 down => new Vector3(0f, -1f, 0f);

    // Method(s):
    public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
}

/// <summary>
/// A rotation; Euler turns about z, then x, then y, in degrees.
/// </summary>
public struct Quaternion
{
    // Variables:
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w) => (this.x, this.y, this.z, this.w) = (x, y, z, w);

    public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

    // Method(s):
    public static Quaternion Euler(float x, float y, float z) => Axis(Vector3.up, y) * Axis(new Vector3(1f, 0f, 0f), x) * Axis(Vector3.forward, z);

    private static Quaternion Axis(Vector3 axis, float degrees)
    {
        float half = degrees * MathF.PI / 360f;
        Vector3 v = axis * MathF.Sin(half);
        return new Quaternion(v.x, v.y, v.z, MathF.Cos(half));
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0f) * new Quaternion(-q.x, -q.y, -q.z, q.w);
        return new Vector3(r.x, r.y, r.z);
    }

    public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##}, {w:0.##})";
}

/// <summary>
/// An object of the running scene; one that the start takes out of Engine.Objects is a prefab.
/// </summary>
public class GameObject
{
    // Variables:
    public string name;
    public string tag = "Untagged";
    public bool activeSelf = true;
    public Transform transform;

    internal bool _Destroyed;
    internal readonly List<Component> _Components = new List<Component>();

    public GameObject(string name)
    {
        this.name = name;
        AddComponent<Transform>();
        Engine.Objects.Add(this);
    }

    // Method(s):
    public void SetActive(bool value) => activeSelf = value;

    public T GetComponent<T>() where T : Component => _Components.OfType<T>().FirstOrDefault();

    /// <summary>
    /// A Transform added here, such as a RectTransform, replaces the object's Transform.
    /// </summary>
    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T { gameObject = this };
        if (component is Transform newTransform)
        {
            _Components.Remove(transform);
            transform = newTransform;
        }
        _Components.Add(component);
        return component;
    }

    /// <summary>
    /// Calls the named method, with value if it takes one, on each script of this object.
    /// </summary>
    public void SendMessage(string methodName, object value = null)
    {
        foreach (MonoBehaviour script in _Components.OfType<MonoBehaviour>().ToList())
        {
            Engine.Send(script, methodName, value);
        }
    }
}

public class Component
{
    // Variables:
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    // Method(s):
    public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

    public bool CompareTag(string tag) => gameObject.tag == tag;

    /// <summary>
    /// Copies this component, field by field, onto another object.
    /// </summary>
    internal virtual Component CopyTo(GameObject owner)
    {
        Component copy = (Component)MemberwiseClone();
        copy.gameObject = owner;
        return copy;
    }
}

/// <summary>
/// Self space moves and turns along the object's own axes, World space along the world's.
/// </summary>
public class Transform : Component
{
    // Variables:
    public Vector3 position;
    public Quaternion rotation = Quaternion.identity;

    // Method(s):
    public void Translate(Vector3 translation, Space relativeTo = Space.Self)
    {
        position = position + (relativeTo == Space.World ? translation : rotation * translation);
    }

    public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
    {
        Quaternion turn = Quaternion.Euler(eulers.x, eulers.y, eulers.z);
        rotation = relativeTo == Space.World ? turn * rotation : rotation * turn;
    }
}

public class RectTransform : Transform
{
}

public class MonoBehaviour : Component
{
    // Variables:
    internal bool _Started;

    // Method(s):
    public void Invoke(string methodName, float time) => Engine.Schedule(this, methodName, time, 0f);

    public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.Schedule(this, methodName, time, repeatRate);

    public void CancelInvoke(string methodName) => Engine.Cancel(this, methodName);

    public void StartCoroutine(string methodName) => Engine.Resume(this, (System.Collections.IEnumerator)Engine.Send(this, methodName, null));

    public static GameObject Instantiate(GameObject original) => Instantiate(original, original.transform.position, original.transform.rotation);

    /// <summary>
    /// Copies the object with each component and its field values into the running scene.
    /// </summary>
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        GameObject copy = new GameObject(original.name + "(Clone)") { tag = original.tag, activeSelf = original.activeSelf };
        copy._Components.Clear();
        copy._Components.AddRange(original._Components.Select(component => component.CopyTo(copy)));
        copy.transform = copy.GetComponent<Transform>();
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        return copy;
    }

    /// <summary>
    /// The object goes at the end of the frame, with its pending invokes and coroutines.
    /// </summary>
    public static void Destroy(GameObject obj) => obj._Destroyed = true;
}

public class WaitForSeconds
{
    internal readonly float _Seconds;

    public WaitForSeconds(float seconds) => _Seconds = seconds;
}

public static class Time
{
    /// <summary>
    /// The fixed frame step times timeScale.
    /// </summary>
    public static float deltaTime;
    public static float timeScale = 1f;
}

public static class Random
{
    private static readonly System.Random _Source = new System.Random();

    public static int Range(int minInclusive, int maxExclusive) => _Source.Next(minInclusive, maxExclusive);

    public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * (float)_Source.NextDouble();
}

/// <summary>
/// Keys pressed and released by the host; GetKeyDown holds only for the first frame after a press.
/// </summary>
public static class Input
{
    private static readonly HashSet<KeyCode> _Held = new HashSet<KeyCode>();
    private static readonly HashSet<KeyCode> _Pressed = new HashSet<KeyCode>();

    public static bool GetKey(KeyCode key) => _Held.Contains(key);

    public static bool GetKeyDown(KeyCode key) => _Pressed.Contains(key);

    public static void Press(KeyCode key)
    {
        if (_Held.Add(key))
        {
            _Pressed.Add(key);
        }
    }

    public static void Release(KeyCode key) => _Held.Remove(key);

    internal static void EndFrame() => _Pressed.Clear();
}

/// <summary>
/// Keeps its values as KEY=VALUE lines in a text file, so that they outlive a restart.
/// </summary>
public static class PlayerPrefs
{
    /// <summary>
    /// The file's path, a setting of the stand-in; a new path is read afresh.
    /// </summary>
    public static string FilePath = "PlayerPrefs.txt";

    private static string _LoadedPath;
    private static Dictionary<string, string> _Values;

    private static Dictionary<string, string> Values()
    {
        if (_LoadedPath != FilePath)
        {
            _LoadedPath = FilePath;
            _Values = File.Exists(FilePath) ? File.ReadAllLines(FilePath).Select(line => line.Split('=', 2)).ToDictionary(pair => pair[0], pair => pair[1]) : new Dictionary<string, string>();
        }
        return _Values;
    }

    public static string GetString(string key) => Values().TryGetValue(key, out string value) ? value : "";

    public static int GetInt(string key) => int.TryParse(GetString(key), out int value) ? value : 0;

    public static void SetString(string key, string value)
    {
        Values()[key] = value;
        File.WriteAllLines(FilePath, _Values.Select(pair => pair.Key + "=" + pair.Value));
    }

    public static void SetInt(string key, int value) => SetString(key, value.ToString());
}

public static class Application
{
    /// <summary>
    /// Ends the run: the host stops once Engine.Quit is set.
    /// </summary>
    public static void Quit() => Engine.Quit = true;
}

/// <summary>
/// Plain stand-in: keeps the triggers set and not yet reset; animates nothing.
/// </summary>
public class Animator : Component
{
    public SortedSet<string> Triggers = new SortedSet<string>();

    public void SetTrigger(string name) => Triggers.Add(name);

    public void ResetTrigger(string name) => Triggers.Remove(name);

    internal override Component CopyTo(GameObject owner)
    {
        Animator copy = (Animator)base.CopyTo(owner);
        copy.Triggers = new SortedSet<string>(Triggers);
        return copy;
    }
}

/// <summary>
/// Plain stand-in: an impulse changes the velocity; there is no physics to move the body.
/// </summary>
public class Rigidbody : Component
{
    public float mass = 1f;
    public Vector3 velocity;

    public void AddForce(Vector3 force, ForceMode mode) => velocity = velocity + force * (1f / mass);
}

public class AudioClip
{
    public string name;
}

/// <summary>
/// Plain stand-in: prints the clip's name instead of playing it.
/// </summary>
public class AudioSource : Component
{
    public void PlayOneShot(AudioClip clip) => Console.WriteLine("sound: " + clip.name);
}

public class Collider : Component
{
}

/// <summary>
/// A contact that the host delivers; collider is the other object's.
/// </summary>
public class Collision
{
    public Collider collider;
    public GameObject gameObject => collider.gameObject;
}
