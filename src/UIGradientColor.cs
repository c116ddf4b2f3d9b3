using System;
using UnityEngine;

/// <summary>
/// Top and bottom colours of a two-colour gradient, set in the inspector and copied onto a
/// gradient component when a UI element changes state.
/// </summary>
[Serializable]
public class UIGradientColor
{
    public Color colorTop;
    public Color colorBottom;
}
