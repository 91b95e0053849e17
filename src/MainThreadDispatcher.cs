using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs queued actions on Unity's main thread; created automatically before the first scene and
/// kept across scene loads.
/// </summary>
public class MainThreadDispatcher : MonoBehaviour
{
    private static readonly Queue<Action> _queue = new Queue<Action>();
    private static MainThreadDispatcher _instance;

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void Init()
    {
        if (_instance != null) return;
        var go = new GameObject("__MainThreadDispatcher");
        DontDestroyOnLoad(go);
        _instance = go.AddComponent<MainThreadDispatcher>();
    }

    /// <summary>
    /// Safe to call from any thread; null actions are dropped.
    /// </summary>
    public static void Post(Action action)
    {
        if (action == null) return;
        lock (_queue)
        {
            _queue.Enqueue(action);
        }
    }

    /// <summary>
    /// Runs the jobs queued when the frame's drain begins, releasing the lock before each job runs
    /// so a job may Post again without deadlock; what it posts runs next frame. An action that
    /// throws is logged and does not stop the rest.
    /// </summary>
    void Update()
    {
        int pending;
        lock (_queue) { pending = _queue.Count; }
        for (; pending > 0; pending--)
        {
            Action job = null;
            lock (_queue)
            {
                if (_queue.Count > 0) job = _queue.Dequeue();
            }
            if (job == null) break;
            try { job(); }
            catch (Exception e) { Debug.LogWarning("MainThreadDispatcher: " + e.Message); }
        }
    }
}
