using System;

/// <summary>
/// Texts of one how-to-play slide, set on the slide's prefab; track_g names the slide in tracking.
/// </summary>
[Serializable]
public struct HTPMiniPopupTemplateStruct
{
    public string title;
    public string description;
    public string track_g;
}
