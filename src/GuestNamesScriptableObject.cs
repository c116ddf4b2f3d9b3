/*
 * Picks one guest profile at random from the loaded asset and keeps it in a static field, so each
 * later call returns that same profile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GuestNamesScriptableObject : ScriptableObject
{
    [SerializeField]
    public List<GuestProfile> Guests;
    /// <summary>
    /// Shared by all instances; nothing here resets it once set.
    /// </summary>
    private static GuestProfile GuestProfile = null;

    public static GuestProfile RandomizeGuestNameAndImage()
    {
        if(GuestProfile == null)
        {
            GuestNamesScriptableObject data = WordOnAssetLoader.instance.GuestNamesScriptableObjectData;
            int randomNameIndex = PSUtil.GetRandomIntInRange(0, data.Guests.Count);
            GuestProfile = data.Guests[randomNameIndex];
        }
        
        return GuestProfile;
    }
}
