/*
 * Collects standalone extension helpers for Unity textures, UI rects and scroll views, for
 * reflection over constants, for culture-independent number parsing and for Unix-millisecond
 * timestamps. The methods share no state with one another.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Assert = UnityEngine.Assertions.Assert;
using Object = UnityEngine.Object;

public static class ExtensionMethod
{
    /// <summary>
    /// Produces a readable copy by drawing the source into a temporary render texture and reading
    /// the active render target back into a new Texture2D; the caller owns the returned texture.
    /// </summary>
    public static Texture2D DeCompress(this Texture2D source)
    {
        RenderTexture renderTex = RenderTexture.GetTemporary(
            source.width,
            source.height,
            0,
            RenderTextureFormat.Default,
            RenderTextureReadWrite.Linear);

        Graphics.Blit(source, renderTex);
        RenderTexture previous = RenderTexture.active;
        RenderTexture.active = renderTex;
        Texture2D readableText = new Texture2D(source.width, source.height);
        readableText.ReadPixels(new Rect(0, 0, renderTex.width, renderTex.height), 0, 0);
        readableText.Apply();
        // The previously active render texture is restored before the temporary one is released,
        // so later rendering does not target a released texture.
        RenderTexture.active = previous;
        RenderTexture.ReleaseTemporary(renderTex);
        return readableText;
    }

    public static bool RectOverlaps(this RectTransform rectTrans1, RectTransform rectTrans2)
    {
        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so corners 0 and 2
        // span each rect; the same array is reused for the second rect.
        Vector3[] corners = new Vector3[4];
        rectTrans1.GetWorldCorners(corners);
        Rect rect1 = new Rect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y);
        rectTrans2.GetWorldCorners(corners);
        Rect rect2 = new Rect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y);
        return rect1.Overlaps(rect2);
    }
    
    public static List<T> GetAllConstantValuesWithScope<T>(this Type type, BindingFlags scope)
    {
        // IsLiteral without IsInitOnly selects const fields, and the field type must match T
        // exactly, while FlattenHierarchy also brings in inherited statics; a type with const int
        // A = 1 and const string B yields [1] for T = int.
        return type.GetFields(scope | BindingFlags.Static | BindingFlags.FlattenHierarchy)
            .Where(fi => fi.IsLiteral && !fi.IsInitOnly && fi.FieldType == typeof(T))
            .Select(x => (T) x.GetRawConstantValue()).ToList();
    }

    /// <summary>
    /// With the invariant culture a dot is always the decimal separator, whatever the device
    /// locale; NumberStyles.Any also allows commas as thousands separators, so "1,5" parses as 15.
    /// </summary>
    public static bool TryParseToFloat(this string s, out float result, NumberStyles numberStyle = NumberStyles.Any) => float.TryParse(s, numberStyle, CultureInfo.InvariantCulture, out result);
    public static bool TryParseToDouble(this string s, out double result, NumberStyles numberStyle = NumberStyles.Any) => double.TryParse(s, numberStyle, CultureInfo.InvariantCulture, out result);
    public static bool TryParseToInt(this string s, out int result, NumberStyles numberStyle = NumberStyles.Any) => int.TryParse(s, numberStyle, CultureInfo.InvariantCulture, out result);
    
    public static float TryParseToFloat(this string number, NumberStyles numberStyle = NumberStyles.Any)
    {
        // On failure this logs an exception naming the current culture and returns 0, so a caller
        // cannot tell a failed parse from a real zero; the double and int versions below behave
        // the same way.
        var parseSuccess = float.TryParse(number, numberStyle, CultureInfo.InvariantCulture,out var finalValue);
        if (!parseSuccess)
        {
            PSGameUtil.LogException("ParserWithCulture", "TryParseToFloat",
                "Cannot parse string to float, Culture name : " + CultureInfo.CurrentCulture.Name,
                new FormatException("Wrong Format"));
        }

        return finalValue;
    }
    
    public static double TryParseToDouble(this string number, NumberStyles numberStyle = NumberStyles.Any)
    {
        var parseSuccess = double.TryParse(number, numberStyle, CultureInfo.InvariantCulture,out var finalValue);
        if (!parseSuccess)
        {
            PSGameUtil.LogException("ParserWithCulture", "TryParseToDouble",
                "Cannot parse string to double, Culture name : " + CultureInfo.CurrentCulture.Name,
                new FormatException("Wrong Format"));
        }

        return finalValue;
    }
    
    public static int TryParseToInt(this string number, NumberStyles numberStyle = NumberStyles.Any)
    {
        var parseSuccess = int.TryParse(number, numberStyle, CultureInfo.InvariantCulture, out var finalValue);
        if (!parseSuccess)
        {
            PSGameUtil.LogException("ParserWithCulture", "TryParseToInt",
                "Cannot parse string to int, Culture name : " + CultureInfo.CurrentCulture.Name,
                new FormatException("Wrong Format"));
        }

        return finalValue;
    }

    public static void SnapVerticallyTo(this ScrollRect scrollRect, RectTransform target)
    {
        // Forces layout so that the positions read below are current.
        Canvas.ForceUpdateCanvases();

        var contentRectTransform = scrollRect.content;
        // This is the offset of the content's origin from the target, in the scroll view's local
        // space; only its vertical part is kept, and it replaces the content's anchored position
        // rather than adding to it.
        var restValue = (Vector2)scrollRect.transform.InverseTransformPoint(contentRectTransform.position) -
                         (Vector2)scrollRect.transform.InverseTransformPoint(target.position);
        restValue = new Vector2(0, restValue.y);

        contentRectTransform.anchoredPosition = restValue;
    }
    
    public static void SnapHorizontallyTo(this ScrollRect scrollRect, RectTransform target)
    {
        // Horizontal counterpart of SnapVerticallyTo: the same offset is computed, but its y part
        // is zeroed.
        Canvas.ForceUpdateCanvases();

        var contentRectTransform = scrollRect.content;
        var restValue = (Vector2)scrollRect.transform.InverseTransformPoint(contentRectTransform.position) -
                         (Vector2)scrollRect.transform.InverseTransformPoint(target.position);
        restValue = new Vector2(restValue.x, 0);

        contentRectTransform.anchoredPosition = restValue;
    }
    
    public static long ToLong(this DateTime dateTime)
    {
        var epochTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // Gives milliseconds since the Unix epoch in UTC, with local times converted first; one
        // second after the epoch gives 1000, and Floor rounds times before 1970 down, so half a
        // millisecond before the epoch gives -1, not 0.
        return (long)Math.Floor((dateTime.ToUniversalTime() - epochTime).TotalMilliseconds);
    }
}
