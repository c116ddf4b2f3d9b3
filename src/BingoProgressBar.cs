/*
 * Holds the row of checkpoints and lights the first N of them on Init. Whenever the bar's object
 * is disabled, it resets every checkpoint to disabled with full alpha.
 */
using UnityEngine;

using DG.Tweening;

public class BingoProgressBar : MonoBehaviour
{
    #region REFERENCES

    [Space, Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private BingoCheckPoint[] _bingoCheckPoints;

    #endregion

    #region PROPERTIES

    public BingoCheckPoint[] BingoCheckPoints
    {
        get
        {
            return _bingoCheckPoints;
        }
    }

    #endregion

    #region METHODS

    /// <summary>
    /// Checkpoints are enabled by position: with wordPlayed 2 and five checkpoints, indices 0 and 1
    /// are enabled and 2 to 4 are disabled. A zero or negative count disables all of them.
    /// </summary>
    public void Init(int wordPlayed = 0)
    {
        bool enableCheckPoint = true;

        for (int i = 0; i < _bingoCheckPoints.Length; i++)
        {
            BingoCheckPoint checkPoint = _bingoCheckPoints[i];

            if (wordPlayed > 0 && i < wordPlayed)
            {
                checkPoint.Init(enableCheckPoint);
            }
            else
            {
                checkPoint.Init(!enableCheckPoint);
            }
        }
    }

    private void ResetBingoProgressBar()
    {
        for (int i = 0; i < _bingoCheckPoints.Length; i++)
        {
            _bingoCheckPoints[i].ResetCheckPoint();
        }

    }

    private void OnDisable()
    {
        ResetBingoProgressBar();
    }
    #endregion
}
