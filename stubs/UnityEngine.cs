// A plain stand-in for the Unity engine: the members that the scripts call and a player loop that plays a
// frame in Unity's order. No rendering, no wheel or collision physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
}

public struct Quaternion
{
    public Vector3 eulerAngles;
    public static Quaternion Euler(float x, float y, float z) { return new Quaternion { eulerAngles = new Vector3(x, y, z) }; }
}

public static class Mathf
{
    public static float Floor(float f) { return (float)Math.Floor(f); }
    public static float Round(float f) { return (float)Math.Round(f); }
    public static float Abs(float f) { return Math.Abs(f); }
    public static float Clamp(float v, float min, float max) { return Math.Min(Math.Max(v, min), max); }
    public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp(t, 0f, 1f); }
}

// The phone's tilt, set by whoever plays the scene.
public static class Input { public static Vector3 acceleration; }
/// <summary>
/// deltaTime is fixed here and the loop runs one FixedUpdate per frame, whereas in Unity deltaTime
/// varies from frame to frame.
/// </summary>
public static class Time { public static float time, deltaTime = 0.02f; }
public static class Debug { public static void Log(object message) { Console.Error.WriteLine(message); } }

public class Object
{
    public string name;

    public static Object Instantiate(Object original)
    {
        // The copy gets the name, the tag and shallow copies of the components only, and it stays
        // active even if the original is not; Unity adds "(Clone)" to the name, copies children
        // and keeps the active state.
        GameObject src = (GameObject)original, copy = new GameObject(src.name) { tag = src.tag };
        copy.components.Clear();
        foreach (Component c in src.components)
        {
            ((Component)c.MemberwiseClone()).Attach(copy);
        }
        copy.transform = copy.GetComponent<Transform>();
        return copy;
    }
}

public class GameObject : Object
{
    public static List<GameObject> all = new List<GameObject>();
    internal List<Component> components = new List<Component>();
    public string tag = "Untagged";
    public Transform transform;
    public bool activeSelf = true;

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        all.Add(this);
    }

    public GameObject gameObject { get { return this; } }
    public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
    public void SetActive(bool value) { activeSelf = value; }
    public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
    public T AddComponent<T>() where T : Component, new() { return (T)new T().Attach(this); }
    public static GameObject Find(string name) { return all.FirstOrDefault(g => g.activeSelf && g.name == name); }
    /// <summary>
    /// A behaviour without the method is skipped silently, whereas Unity by default logs an error
    /// when no component receives the message.
    /// </summary>
    public void SendMessage(string methodName, object value) { components.OfType<MonoBehaviour>().ToList().ForEach(b => b.Call(methodName, value)); }
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform { get { return gameObject.transform; } }
    public Rigidbody rigidbody { get { return gameObject.rigidbody; } }

    internal Component Attach(GameObject owner)
    {
        gameObject = owner;
        owner.components.Add(this);
        return this;
    }
}

public class Transform : Component
{
    public Transform parent;
    public Vector3 localPosition, localEulerAngles;

    public Vector3 position
    {
        // Only parent positions add up here, whereas Unity also applies the parent's rotation and
        // scale.
        get { return parent == null ? localPosition : parent.position + localPosition; }
        set { localPosition = parent == null ? value : value + parent.position * -1f; }
    }

    public Quaternion rotation
    {
        get { return new Quaternion { eulerAngles = localEulerAngles }; }
        set { localEulerAngles = value.eulerAngles; }
    }

    public void Rotate(float x, float y, float z) { localEulerAngles += new Vector3(x, y, z); }
}

public class Rigidbody : Component
{
    public float mass;
    public Vector3 centerOfMass, velocity;
    public bool isKinematic;
}

public struct WheelFrictionCurve { public float stiffness; }

// No wheel physics: whoever plays the scene sets rpm.
public class WheelCollider : Component
{
    public float motorTorque, brakeTorque, steerAngle, radius = 0.5f, rpm;
    public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { stiffness = 1f }, sidewaysFriction = new WheelFrictionCurve { stiffness = 1f };
}

public class Collider : Component { }
public class Camera : Component { }
public class Collision { public GameObject gameObject; }

public class WaitForSeconds
{
    internal float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public class MonoBehaviour : Component
{
    internal bool started;

    public void StartCoroutine(string methodName) { PlayerLoop.Resume(this, (IEnumerator)Call(methodName, null)); }

    // Messages reach methods by name, private ones too.
    internal object Call(string methodName, object value)
    {
        MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        return m == null ? null : m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
    }
}

public static class PlayerLoop
{
    // Running coroutines, each with the game time at which it goes on.
    static List<(MonoBehaviour owner, IEnumerator steps, float wakeAt)> routines = new List<(MonoBehaviour, IEnumerator, float)>();

    // Empties the scene, as loading a new one does.
    public static void Reset()
    {
        GameObject.all.Clear();
        routines.Clear();
        Time.time = 0f;
    }

    internal static void Resume(MonoBehaviour owner, IEnumerator steps)
    {
        if (steps.MoveNext())
        {
            routines.Add((owner, steps, Time.time + ((steps.Current as WaitForSeconds)?.seconds ?? 0f)));
        }
    }

    // Only active objects get messages; Start comes once, before the others.
    static void Send(string message)
    {
        foreach (MonoBehaviour b in GameObject.all.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
        {
            if (b.gameObject.activeSelf && b.started != (message == "Start"))
            {
                b.started = true;
                b.Call(message, null);
            }
        }
    }

    // One frame: Start, a fixed step and its physics, Update, coroutines, LateUpdate.
    public static void Frame()
    {
        Send("Start");
        Send("FixedUpdate");
        foreach (GameObject g in GameObject.all.Where(g => g.activeSelf && g.rigidbody != null && !g.rigidbody.isKinematic))
        {
            g.transform.position += g.rigidbody.velocity * Time.deltaTime;
        }
        Send("Update");
        foreach (var r in routines.Where(r => r.owner.gameObject.activeSelf && Time.time >= r.wakeAt).ToList())
        {
            routines.Remove(r);
            Resume(r.owner, r.steps);
        }
        Send("LateUpdate");
        Time.time += Time.deltaTime;
    }
}
