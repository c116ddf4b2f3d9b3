using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// References of one player's header on the game board's top bar, set in the inspector.
/// </summary>
[Serializable]
public class ProfileHeaderGameboard
{
    public GameObject panel;
    public Image headerImage;
    public ProfileImage profileImage;
    public TMP_Text scoreText;
}
