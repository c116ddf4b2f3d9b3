using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Section listing suggested opponents as small cards. Init rebuilds the cards for the list given.
/// </summary>
public class BestMatchContainer : MonoBehaviour
{
    [SerializeField] private Transform _cardsContainer;
    [SerializeField] private GameObject _bestMatchCardPrefab;

    public void Init(List<ProfileData> bestMatchList)
    {
        for (int i = _cardsContainer.childCount - 1; i >= 0; i--)
        {
            Transform child = _cardsContainer.GetChild(i);
            child.SetParent(null);
            Destroy(child.gameObject);
        }

        for (int i = 0; i < bestMatchList.Count; i++)
        {
            GameObject card = Instantiate(_bestMatchCardPrefab, _cardsContainer, false);
            card.GetComponent<BestMatchCardSmall>().Init(bestMatchList[i]);
        }
    }
}
