// Stand-in for the Unity engine's frame loop and scene loading, not the engine: written from what
// the scripts in src/ rely on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

/// <summary>
/// Runs frames of a fixed step and delivers the scripts' messages, found by name.
/// </summary>
public static class Engine
{
    // Variables:
    public const float Step = 0.02f;

    /// <summary>
    /// The running scene's objects.
    /// </summary>
    public static readonly List<GameObject> Objects = new List<GameObject>();
    public static int Scene;
    public static bool Quit;

    /// <summary>
    /// A pending Invoke, or a coroutine waiting to resume, on scaled time.
    /// </summary>
    private class Timer
    {
        public MonoBehaviour Owner;
        public string Name;
        public IEnumerator Routine;
        public double Due;
        public float Rate;
    }

    private static readonly List<Timer> _Timers = new List<Timer>();
    private static readonly Dictionary<(Type, string), (MethodInfo, bool)> _Methods = new Dictionary<(Type, string), (MethodInfo, bool)>();
    private static double _Now;

    // Method(s):
    /// <summary>
    /// Start for new scripts, then the host's events (clicks, contacts), Update, the invokes and
    /// coroutines that fall due, LateUpdate; then destroyed objects go, and a loaded scene is laid
    /// out and started.
    /// </summary>
    public static void Frame(Action events = null)
    {
        Time.deltaTime = Step * Time.timeScale;
        _Now += Time.deltaTime;
        List<MonoBehaviour> scripts = StartScripts();
        events?.Invoke();
        scripts.RemoveAll(script => !script._Started);
        scripts.ForEach(script => Send(script, "Update", null));
        for (Timer timer; (timer = _Timers.Where(t => t.Due <= _Now + 1e-6).OrderBy(t => t.Due).FirstOrDefault()) != null;)
        {
            _Timers.Remove(timer);
            if (timer.Routine != null)
            {
                Resume(timer.Owner, timer.Routine);
                continue;
            }
            if (timer.Rate > 0f)
            {
                timer.Due += timer.Rate;
                _Timers.Add(timer);
            }
            Send(timer.Owner, timer.Name, null);
        }
        scripts.ForEach(script => Send(script, "LateUpdate", null));
        Objects.RemoveAll(obj => obj._Destroyed);
        _Timers.RemoveAll(timer => timer.Owner.gameObject._Destroyed);
        Input.EndFrame();
        if (SceneManager._Pending is int scene)
        {
            SceneManager._Pending = null;
            Objects.Clear();
            _Timers.Clear();
            Scene = scene;
            SceneManager.Layouts[scene]();
            StartScripts();
        }
    }

    /// <summary>
    /// Calls Start once on each active script that has not had it, and lists the scene's scripts.
    /// </summary>
    private static List<MonoBehaviour> StartScripts()
    {
        List<MonoBehaviour> scripts = Objects.SelectMany(obj => obj._Components.OfType<MonoBehaviour>()).ToList();
        foreach (MonoBehaviour script in scripts.Where(script => !script._Started && script.gameObject.activeSelf))
        {
            script._Started = true;
            Send(script, "Start", null);
        }
        return scripts;
    }

    /// <summary>
    /// Calls the named method of the most derived class, private ones too; an inactive or
    /// destroyed object gets nothing. An error is printed, and the frame goes on.
    /// </summary>
    internal static object Send(MonoBehaviour script, string name, object value)
    {
        if (!script.gameObject.activeSelf || script.gameObject._Destroyed)
        {
            return null;
        }
        if (!_Methods.TryGetValue((script.GetType(), name), out (MethodInfo Method, bool TakesValue) found))
        {
            MethodInfo method = null;
            for (Type type = script.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == name);
            }
            _Methods[(script.GetType(), name)] = found = (method, method?.GetParameters().Length > 0);
        }
        try
        {
            return found.Method?.Invoke(script, found.TakesValue ? new[] { value } : null);
        }
        catch (TargetInvocationException e)
        {
            Console.WriteLine($"error in {script.GetType().Name}.{name}: {e.InnerException.Message}");
            return null;
        }
    }

    internal static void Schedule(MonoBehaviour owner, string name, float delay, float rate)
    {
        _Timers.Add(new Timer { Owner = owner, Name = name, Due = _Now + delay, Rate = rate });
    }

    internal static void Cancel(MonoBehaviour owner, string name)
    {
        _Timers.RemoveAll(timer => timer.Owner == owner && timer.Name == name);
    }

    /// <summary>
    /// Runs a coroutine to its next WaitForSeconds and schedules the resume.
    /// </summary>
    internal static void Resume(MonoBehaviour owner, IEnumerator routine)
    {
        if (routine != null && routine.MoveNext())
        {
            _Timers.Add(new Timer { Owner = owner, Routine = routine, Due = _Now + ((WaitForSeconds)routine.Current)._Seconds });
        }
    }
}
