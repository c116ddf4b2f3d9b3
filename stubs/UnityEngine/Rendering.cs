// Stand-in for UnityEngine rendering parts (Unity engine): Camera, Canvas, CanvasGroup, render textures, quality; plain holders.
using System;
using System.Globalization;

namespace UnityEngine
{

    public class Camera : Behaviour
    {
        /// <summary>
        /// This returns the first Camera found, with no check for the MainCamera tag or for being
        /// enabled, which Unity requires.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();
        /// <summary>
        /// The point comes back unchanged, with no projection through the camera as Unity does.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) => p;
    }

    public sealed class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1;
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
        public bool isRootCanvas { get { var p = transform.parent; return p == null || p.GetComponentInParent<Canvas>() == null; } }
        public Canvas rootCanvas { get { Canvas c = this; foreach (var x in GetComponentsInParent<Canvas>(true)) c = x; return c; } }
        /// <summary>
        /// This does nothing here, whereas Unity rebuilds canvas layout and geometry at once.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }




    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, DefaultHDR = 9 }
    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite) => new RenderTexture(width, height, depthBuffer);
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public static class Graphics
    {
        /// <summary>
        /// Nothing is copied into dest, whereas Unity renders source into it.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
    }

    public static class QualitySettings
    {
        public static string[] names { get; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        static int s_level = 3;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => s_level = index;
        public static int vSyncCount { get; set; } = 1;
    }

    public static class ColorUtility
    {
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = Color.black;
            if (string.IsNullOrEmpty(htmlString)) return false;
            var s = htmlString.Trim();
            if (!s.StartsWith("#"))
            {
                // Only these eight names are accepted here, whereas Unity also knows other colour
                // names such as magenta.
                switch (s.ToLowerInvariant())
                {
                    case "red": color = Color.red; return true;
                    case "green": color = Color.green; return true;
                    case "blue": color = Color.blue; return true;
                    case "white": color = Color.white; return true;
                    case "black": color = Color.black; return true;
                    case "yellow": color = Color.yellow; return true;
                    case "grey": case "gray": color = Color.gray; return true;
                    case "clear": color = Color.clear; return true;
                }
                return false;
            }
            s = s.Substring(1);
            if (s.Length == 3 || s.Length == 4) { var x = ""; foreach (var ch in s) x += new string(ch, 2); s = x; }
            if (s.Length != 6 && s.Length != 8) return false;
            if (!uint.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v)) return false;
            if (s.Length == 6) v = (v << 8) | 0xFF;
            color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            return true;
        }
    }

    [Serializable]
    public class Gradient
    {
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys { get; set; }
        public AnimationCurve() { keys = new Keyframe[0]; }
        // Linear between keys (tangents are not used).
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 0; i + 1 < keys.Length; i++)
                if (time <= keys[i + 1].time)
                {
                    float span = keys[i + 1].time - keys[i].time;
                    return Mathf.Lerp(keys[i].value, keys[i + 1].value, span <= 0 ? 1 : (time - keys[i].time) / span);
                }
            return keys[keys.Length - 1].value;
        }
    }
}
