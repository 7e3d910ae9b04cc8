// Stand-in for the Unity engine's scene loading, not the engine: the start gives it the layouts.
using System;

namespace UnityEngine.SceneManagement;

public static class SceneManager
{
    /// <summary>
    /// The host's layout of each scene, by index.
    /// </summary>
    public static Action[] Layouts;

    internal static int? _Pending;

    /// <summary>
    /// Takes effect at the end of the frame: every object goes, and the scene is laid out anew.
    /// </summary>
    public static void LoadScene(int sceneBuildIndex) => _Pending = sceneBuildIndex;
}
