// A plain stand-in for the Unity engine and its renderer, which can't be had outside Unity. It holds
// only the members this project calls. It draws nothing: Graphics records each blit, and each
// temporary texture given back, in Graphics.Calls, so that a run can be printed and checked.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour
    {
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;

        public static float Sqrt(float f)
        {
            return (float)Math.Sqrt(f);
        }

        public static float Exp(float power)
        {
            return (float)Math.Exp(power);
        }
    }

    public class Material
    {
        internal readonly SortedSet<string> keywords = new SortedSet<string>();
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public void EnableKeyword(string keyword)
        {
            this.keywords.Add(keyword);
        }

        public void DisableKeyword(string keyword)
        {
            this.keywords.Remove(keyword);
        }

        public void SetFloatArray(string name, float[] values)
        {
            // Copied, as the caller may reuse its array.
            this.properties[name] = values.Clone();
        }

        /// <summary>
        /// Null when the array was never set.
        /// </summary>
        public float[] GetFloatArray(string name)
        {
            object values;
            this.properties.TryGetValue(name, out values);
            return (float[])values;
        }

        public void SetFloat(string name, float value)
        {
            this.properties[name] = value;
        }

        public float GetFloat(string name)
        {
            object value;
            return this.properties.TryGetValue(name, out value) ? (float)value : 0;
        }

        // As in Unity, an int is kept as a float.
        public void SetInt(string name, int value)
        {
            this.SetFloat(name, value);
        }

        public int GetInt(string name)
        {
            return (int)this.GetFloat(name);
        }
    }

    public class RenderTexture
    {
        private bool isTemporary;

        public RenderTexture(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; }

        public int height { get; }

        public static RenderTexture GetTemporary(int width, int height)
        {
            return new RenderTexture(width, height) { isTemporary = true };
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            Graphics.Calls.Add(new RenderCall(temp, null, new string[0]));
        }

        public override string ToString()
        {
            return (this.isTemporary ? "temporary " : "") + this.width + "x" + this.height;
        }
    }

    public static class Graphics
    {
        // What the renderer was asked to do, in order; only its reader clears it.
        public static readonly List<RenderCall> Calls = new List<RenderCall>();

        public static void Blit(RenderTexture source, RenderTexture dest)
        {
            Blit(source, dest, null);
        }

        public static void Blit(RenderTexture source, RenderTexture dest, Material mat)
        {
            Calls.Add(new RenderCall(source, dest, mat == null ? new string[0] : mat.keywords.ToArray()));
        }
    }

    /// <summary>
    /// One recorded blit (Destination set, with the material's keywords on at that moment) or
    /// temporary texture given back (Destination null).
    /// </summary>
    public class RenderCall
    {
        public readonly RenderTexture Source;
        public readonly RenderTexture Destination;
        public readonly string[] Keywords;

        public RenderCall(RenderTexture source, RenderTexture destination, string[] keywords)
        {
            this.Source = source;
            this.Destination = destination;
            this.Keywords = keywords;
        }

        public override string ToString()
        {
            return this.Destination == null ? "ReleaseTemporary " + this.Source : ("Blit " + this.Source + " -> " + this.Destination + " " + string.Join(" ", this.Keywords)).TrimEnd();
        }
    }
}
