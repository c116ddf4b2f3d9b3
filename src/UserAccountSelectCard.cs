/*
 * Fills one account card from a MultipleLoginPopupServerData: the profile image from Name, Id,
 * Fbid and picture type, the coin counter from Cash, and the average score as text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UserAccountSelectCard : MonoBehaviour
{
    [Space]
    [Header("GAMEOBJECT_REFERENCES")]
    [SerializeField]
    private UserAccountSelectUIModel _accountSelectUICard;

    /// <summary>
    /// Populate UI card with given data
    /// </summary>
    /// <param name="data"></param>
    public void Init(MultipleLoginPopupServerData data)
    {
        _accountSelectUICard._profileImage.Setup(data.Name, data.Id, data.Fbid, false, data.profilePicType);
        _accountSelectUICard._coinsCounter.Init(data.Cash);
        _accountSelectUICard._avgScoreText.text = data.AverageGameScore.ToString();
    }
}
