// Stand-in for Unity: live objects, frames that the host plays, IMGUI written to the console.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal static readonly List<Object> Live = new List<Object>();
        /// <summary>
        /// Nothing overloads == here, so a destroyed object still differs from null; in Unity a
        /// destroyed object compares equal to null.
        /// </summary>
        internal bool destroyed;
        public Object() { Live.Add(this); }

        /// <summary>
        /// Destruction is immediate and takes a GameObject's components but not its child objects;
        /// Unity destroys at the end of the frame and includes children.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Live.Remove(obj);
            obj.destroyed = true;
            (obj as GameObject)?.components.ForEach(Destroy);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public GameObject(string name) { components.Add(transform = new Transform { gameObject = this }); }
        public bool activeSelf = true;
        public Transform transform { get; }
        /// <summary>
        /// This is only a flag here: Engine still calls Update and OnGUI on inactive objects, which
        /// Unity does not.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }
        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            // Only Awake is called; Unity also calls OnEnable, and Start before the first Update.
            Engine.Call(c, "Awake");
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component { public bool enabled = true; }
    public class MonoBehaviour : Behaviour { }

    public class Transform : Component
    {
        public Vector3 localPosition, position;
        public Transform parent;

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            this.parent = parent.destroyed ? throw new InvalidOperationException("Parent détruit.") : parent;
        }
    }

    public static class Engine
    {
        public static void PlayFrame(params KeyCode[] pressed)
        {
            Input.pressed = pressed;
            Time.frameCount++;
            foreach (string method in new[] { "Update", "OnGUI" })
                foreach (Behaviour b in Object.Live.OfType<Behaviour>().Where(b => b.enabled).ToList()) Call(b, method);
        }

        internal static void Call(Component c, string method)
        {
            c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, null);
        }
    }

    public struct Vector3 { public float x, y, z; }
    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static readonly Color white = new Color(1f, 1f, 1f);
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) { return Math.Min(Math.Max(value, min), max); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
    }

    public enum KeyCode { J, F8 }
    public enum SystemLanguage { English, French, German, Italian, Spanish, Turkish }
    public enum CursorLockMode { None, Locked }
    public static class Input
    {
        internal static KeyCode[] pressed;
        public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() { return Object.Live.OfType<T>().ToArray(); }
    }

    public static class Application { public static SystemLanguage systemLanguage; }
    public static class Debug { public static bool isDebugBuild; }
    public static class Time { public static int frameCount { get; internal set; } }
    public static class Cursor { public static bool visible; public static CursorLockMode lockState; }
    public static class Screen { public static int width = 1920, height = 1080; }

    public static class GUI
    {
        public static Color color;
        public static void Box(Rect position, string text) { Console.WriteLine("[GUI] [" + new string('#', (int)position.width / 10) + "] " + text); }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void Label(string text) { Console.WriteLine("[GUI] " + text); }
        public static bool Toggle(bool value, string text) { Label("[" + (value ? "x" : " ") + "] " + text); return value; }
        public static float HorizontalSlider(float value, float leftValue, float rightValue) { Label(leftValue + " <" + value + "> " + rightValue); return value; }
    }
}
