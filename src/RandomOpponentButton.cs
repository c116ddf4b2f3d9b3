/*
 * Holds the button's label and two serialized strings; Init sets the label to QUICK_GAME.
 */
using UnityEngine;
using TMPro;
using WellaLor;
using WELREREN;

public class RandomOpponentButton : MonoBehaviour
{
    [SerializeField] WELRERENText randomOpponentButtonText;
    [SerializeField] string RANDOM_OPPONENT;
    [SerializeField] string QUICK_GAME;

    public void Init()
    {
        randomOpponentButtonText.text = QUICK_GAME;
    }
}
