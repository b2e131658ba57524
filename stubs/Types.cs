// Stand-in for Unity's value types, camera, screen, audio, collider, attributes and Android JNI
// classes (UnityEngine). Plain: nothing is drawn or heard; what would be heard or sent is printed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color gray => new Color(0.5f, 0.5f, 0.5f);
        public static Color white => new Color(1, 1, 1);
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public static bool operator ==(Rect a, Rect b) => a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height;
        public static bool operator !=(Rect a, Rect b) => !(a == b);
        public override bool Equals(object o) => o is Rect r && r == this;
        public override int GetHashCode() => HashCode.Combine(x, y, width, height);
        public override string ToString() => $"(x:{x:F2}, y:{y:F2}, width:{width:F2}, height:{height:F2})";
    }

    public static class Mathf
    {
        public static int Abs(int value) => Math.Abs(value);
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1000 by 1000 screen; in Unity these are read-only and report the size of the
        /// actual window or display.
        /// </summary>
        public static int width = 1000;
        public static int height = 1000;
    }

    /// <summary>An orthographic camera: world points map to screen pixels through its position, size and rect.</summary>
    public class Camera : Behaviour
    {
        public Rect rect = new Rect(0, 0, 1, 1);
        public float orthographicSize = 5;

        /// <summary>
        /// The camera's enabled flag is not checked here; Unity's Camera.main takes only an enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main => Player.Objects.Where(o => o.tag == "MainCamera" && o.activeInHierarchy)
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float w = rect.width * Screen.width, h = rect.height * Screen.height;
            var c = transform.position;
            return new Vector3(rect.x * Screen.width + w / 2 + (p.x - c.x) * h / (2 * orthographicSize),
                rect.y * Screen.height + h / 2 + (p.y - c.y) * h / (2 * orthographicSize), p.z - c.z);
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) => this.name = name;
    }

    public class AudioSource : Behaviour
    {
        public bool mute;

        /// <summary>
        /// Does nothing in this stub; Unity's Stop halts the clip the source is playing.
        /// </summary>
        public void Stop()
        {
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (!mute) Console.WriteLine("Sound: " + clip.name);
        }
    }

    public class AnimationCurve
    {
    }

    public class BoxCollider : Behaviour
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type type)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    /// <summary>Android JNI object: keeps what is set on it and prints an activity it is asked to start.</summary>
    public class AndroidJavaObject
    {
        readonly string className;
        readonly List<string> fields = new List<string>();

        public AndroidJavaObject(string className, params object[] args) => this.className = className;

        public T Call<T>(string methodName, params object[] args)
        {
            fields.Add(methodName + " " + string.Join(" = ", args));
            // Only records the call and returns this object as the result; Unity runs the Java
            // method through JNI and returns what it gives back.
            return (T)(object)this;
        }

        public void Call(string methodName, params object[] args)
        {
            var target = args.OfType<AndroidJavaObject>().FirstOrDefault();
            Console.WriteLine($"Android: {className}.{methodName} {target?.className}" + string.Concat(target?.fields.Select(f => "\n  " + f) ?? new string[0]));
        }

        public T GetStatic<T>(string fieldName)
        {
            var value = className + "." + fieldName;
            return typeof(T) == typeof(string) ? (T)(object)value : (T)(object)new AndroidJavaObject(value);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    /// <summary>The game service: sign-in succeeds; reported achievements and scores are kept and printed.</summary>
    public static class Social
    {
        public sealed class LocalUser
        {
            public bool authenticated;

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                callback(true);
            }
        }

        public static readonly LocalUser localUser = new LocalUser();
        public static readonly List<string> achievements = new List<string>();
        public static readonly Dictionary<string, long> scores = new Dictionary<string, long>();

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            achievements.Add(achievementID);
            Console.WriteLine($"Social: achievement {achievementID} {progress}%");
            callback(localUser.authenticated);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            scores[board] = score;
            Console.WriteLine($"Social: score {score} on {board}");
            callback(localUser.authenticated);
        }

        public static void ShowAchievementsUI() => Console.WriteLine("Social: achievements: " + string.Join(", ", achievements));

        public static void ShowLeaderboardUI() => Console.WriteLine("Social: leaderboard: " + string.Join(", ", scores.Select(s => s.Key + " " + s.Value)));
    }
}
