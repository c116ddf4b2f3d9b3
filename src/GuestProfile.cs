/*
 * Describes a guest as a name and colour, and offers static lookups over the loaded asset's
 * guests: a name-to-colour map built once, a colour query that falls back to white for unknown
 * names, and a linear search of a given profile list by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class GuestProfile
{
    public string Name;
    public Color32 Color;

    public GuestProfile(string _name, Color32 _color)
    {
        Name = _name;
        Color = _color;
    }

    private static List<GuestProfile> _guestProfileList = new List<GuestProfile>();
    private static Dictionary<string, Color32> _guestProfileSpriteColorMap = new Dictionary<string, Color32>();
    private static Dictionary<string, Color32> GuestProfileSpriteColorMap
    {
        get
        {
            GuestNamesScriptableObject data = WordOnAssetLoader.instance.GuestNamesScriptableObjectData;
            // Filled only while the map is empty, so later changes to the asset's guest list are
            // not reflected, and a duplicate guest name makes Add throw.
            if (_guestProfileSpriteColorMap.Keys.Count == 0)
            {
                for (int i = 0; i < data.Guests.Count; i++)
                {
                    _guestProfileSpriteColorMap.Add(data.Guests[i].Name, data.Guests[i].Color);
                }
            }

            return _guestProfileSpriteColorMap;
        }
    }

    public static Color32 GetBackgroundColorForSpriteName(string spriteName)
    {
        return GuestProfileSpriteColorMap.ContainsKey(spriteName) ?
             GuestProfileSpriteColorMap[spriteName] : (Color32)UnityEngine.Color.white;
    }

    public static bool DoesContainSpriteName(List<GuestProfile> guestProfiles, string spriteName)
    {
        _guestProfileList = guestProfiles;

        foreach (var guestProfile in guestProfiles)
        {
            if (guestProfile.Name == spriteName)
            {
                return true;
            }
        }

        return false;
    }
}
