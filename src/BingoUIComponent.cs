/*
 * Plays the bingo reward and loss sequences around a progress bar of checkpoints.
 * PlayBingoAnimation waits for the word animation and shows an outline and a circle particle
 * effect on the played grid row. It then spawns stars near the row's last visible slot and flies
 * them through a midpoint to a checkpoint, which it lights. PlayBingoHideAnimation turns off each
 * lit checkpoint in turn and slides the bar away before raising the game-action-complete event.
 * Both entry points do nothing while the bar is inactive, and the two effect objects are created
 * once and reused.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using DG.Tweening;

public class BingoUIComponent : MonoBehaviour
{
    #region REFERENCES
    [Space, Header("GAMEOBJECT REFERENCES")]

    [SerializeField]
    private BingoProgressBar _bingoProgressBar;
    #endregion

    #region PREFAB_REFERENCES
    [Space, Header("PREFAB REFERENCES")]
    private GameObject _bingoStarParticlePrefab;
    private GameObject _bingoStarParticlesPosPrefab;
    private GameObject _bingoCircleParticleEffectPrefab;

    private GameObject _bingoStarParticlePos;
    private GameObject _bingoCircleParticleEffect;
    /// <summary>
    /// Recorded in Awake and restored after the hide slide, so the bar is back in place when it is
    /// shown again.
    /// </summary>
    private Vector3 _bingoProgressBarStartPosition;
    #endregion

    #region FIELDS
    private readonly float WORD_FORMED_ANIM_TIME = 2.5f; // including outline expand time

    private readonly float BINGO_STAR_PARTICLE_APPEAR_TIME = 0.5f;
    private readonly float BINGO_STAR_PARTICLE_TRAVEL_WAIT_TIME = 0.03f; // between stars

    /// <summary>
    /// The checkpoint lights BINGO_CHECKPOINT_ENABLE_WAIT_TIME after the last star starts this
    /// flight.
    /// </summary>
    private readonly float BINGO_STAR_PARTICLE_TRAVEL_TIME = 0.3f;
    private readonly float BINGO_CHECKPOINT_ENABLE_WAIT_TIME = 0.2f;

    #endregion

    #region PROPERTIES

    /// <summary>
    /// Loads the star prefab on first use through WordOnAssetLoader and keeps it in the backing
    /// field. The next two getters follow the same pattern.
    /// </summary>
    private GameObject BingoStartParticlePrefabGetter
    {
        get
        {
            if (_bingoStarParticlePrefab == null)
            {
                _bingoStarParticlePrefab = (GameObject)WordOnAssetLoader.LoadAsset(_bingoStarParticlePrefab, PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "BingoStarParticlePrefab", "gameboard");
            }
            return _bingoStarParticlePrefab;
        }
    }

    private GameObject BingoStarStarParticlesPosPrefabGetter
    {
        get
        {
            if (_bingoStarParticlesPosPrefab == null)
            {
                _bingoStarParticlesPosPrefab = (GameObject)WordOnAssetLoader.LoadAsset(_bingoStarParticlesPosPrefab, PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "BingoStarParticlePositionsPrefab", "gameboard");
            }
            return _bingoStarParticlesPosPrefab;
        }
    }

    private GameObject BingoCircleParticleEffectPrefabGetter
    {
        get
        {
            if (_bingoCircleParticleEffectPrefab == null)
            {
                _bingoCircleParticleEffectPrefab = (GameObject)WordOnAssetLoader.LoadAsset(_bingoCircleParticleEffectPrefab, PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "BingoCircleParticlesPrefab", "gameboard");
            }
            return _bingoCircleParticleEffectPrefab;
        }
    }

    public GameObject BingoProgressBar
    {
        get
        {
            return _bingoProgressBar.gameObject;
        }
    }

    #endregion

    #region METHODS
    /// <summary>
    /// Captured before any slide runs, so the hide animation can put the bar back.
    /// </summary>
    private void Awake()
    {
        _bingoProgressBarStartPosition = _bingoProgressBar.transform.localPosition;
    }

    /// <summary>
    /// Shows the bar first, then marks the first wordPlayedCount checkpoints as enabled.
    /// </summary>
    public void Init(int wordPlayedCount = 0)
    {
        ToggleBingoProgressBar(true);
        _bingoProgressBar.Init(wordPlayedCount);
    }

    public void PlayBingoAnimation(int lastRowPlayed, Vector2 midPoint, int moveIndex, GridRow userGridRow)
    {
        // No bingo is played while the bar is hidden, for example after the hide animation has
        // deactivated it.
        if (!_bingoProgressBar.gameObject.activeSelf)
            return;

        StartCoroutine(PlayBingoBingoAnimation(lastRowPlayed, midPoint, moveIndex, userGridRow));
    }

    private IEnumerator PlayBingoBingoAnimation(int lastRowPlayed, Vector2 midPoint, int moveIndex, GridRow userGridRow)
    {
        #region WORD FORMED ANIMATION
        yield return new WaitForSeconds(WORD_FORMED_ANIM_TIME);

        #endregion

        #region BINGO OUTLINE

        userGridRow.PlayBingoOutlineAnimation();

        #endregion

        #region BINGO CIRCLE PARTICLE EFFECT
        // Waits for the circle effect setup, which includes one end-of-frame wait, before a
        // further 0.25 s pause.
        yield return StartCoroutine(ShowBingoCircleParticleEffect(userGridRow, lastRowPlayed));

        yield return new WaitForSeconds(0.25f);

        #endregion

        #region STAR BINGO ANIMATION

        // moveIndex is used as one-based: move 1 targets checkpoint 0. The star paths end at this
        // checkpoint's world position.
        BingoCheckPoint checkPoint = _bingoProgressBar.BingoCheckPoints[moveIndex - 1].GetComponent<BingoCheckPoint>();
        Vector2 endPosition = checkPoint.transform.position;

        var grid = userGridRow.gameObject;

        // The star-position template is created once on the animation canvas. On later bingos the
        // existing object is reparented to the current row instead.
        if (_bingoStarParticlePos == null)
        {
            _bingoStarParticlePos = Instantiate(BingoStarStarParticlesPosPrefabGetter, ScreenManager.GetAnimationCanvasTransform());
        }
        else
        {
            _bingoStarParticlePos.transform.SetParent(grid.transform);
        }

        // Kept inactive because only its child transforms are read.
        _bingoStarParticlePos.SetActive(false);

        // Anchors the template on the last visible slot of the row, e.g. slot index 6 when seven
        // slots are shown.
        int particlePosIndex = grid.GetComponent<GridRow>().GridRowData.noOfBoardSlotsToBeShown - 1;
        _bingoStarParticlePos.transform.position = grid.GetComponent<GridRow>().BoardSlots[particlePosIndex].transform.position;

        BingoParticlePositions bingoParticlePositions = _bingoStarParticlePos.GetComponent<BingoParticlePositions>();
        int noOfParticlesToShow = bingoParticlePositions.ParticleTransforms.Length;

        List<GameObject> instantiatedObj = new List<GameObject>();
        for (int i = 0; i < noOfParticlesToShow; i++)
        {
            // Each star copies one template transform. It starts at zero scale and identity
            // rotation, then tweens over 0.5 s to the template's rotation and to its x and y
            // scale, with z forced to 0.
            GameObject go = Instantiate(BingoStartParticlePrefabGetter, ScreenManager.GetAnimationCanvasTransform());

            go.transform.position = bingoParticlePositions.ParticleTransforms[i].position;

            Quaternion finalRotation = (bingoParticlePositions.ParticleTransforms[i]).rotation;
            Vector3 finalScale = (bingoParticlePositions.ParticleTransforms[i]).localScale;

            go.transform.localScale = Constants.VECTOR3_ZERO;
            go.transform.rotation = Quaternion.identity;

            go.transform.DOScale(new Vector3(finalScale.x, finalScale.y, 0), BINGO_STAR_PARTICLE_APPEAR_TIME);
            go.transform.DORotate(finalRotation.eulerAngles, BINGO_STAR_PARTICLE_APPEAR_TIME, RotateMode.Fast);

            instantiatedObj.Add(go);
        }

        // Lets the appear tweens finish before any star starts moving.
        yield return new WaitForSeconds(BINGO_STAR_PARTICLE_APPEAR_TIME);

        int goListCount = instantiatedObj.Count;
        for (int i = 0; i < goListCount; i++)
        {
            GameObject go = instantiatedObj[i];

            // Each path runs from the star's current spot through midPoint to the checkpoint.
            Vector2[] path = new Vector2[3] { go.transform.position, midPoint, endPosition };

            // The wait comes before each launch, so with 8 stars the last one starts 0.24 s after
            // the loop begins. The loop never waits for flights to end.
            yield return new WaitForSeconds(BINGO_STAR_PARTICLE_TRAVEL_WAIT_TIME);
            StartCoroutine(AnimationManager.instance.DoPathAnimationWithRotation(go, path, BINGO_STAR_PARTICLE_TRAVEL_TIME, 180));
        }

        // This 0.2 s wait begins right after the last launch, while that star's 0.3 s flight is
        // still running.
        yield return new WaitForSeconds(BINGO_CHECKPOINT_ENABLE_WAIT_TIME);

        SoundController.instance.PlayBingoCheckPointAcheivedSound();

        // ShowBingoCircleParticleEffect created this object earlier in this coroutine, so it is
        // set here.
        _bingoCircleParticleEffect.SetActive(false);
        checkPoint.PlayEnableAnimation();
        userGridRow.HideBingoOutline();
        #endregion
    }

    /// <summary>
    /// Creates the circle effect once, fits it to the row's outline and shapes its emitter before
    /// activating it.
    /// </summary>
    IEnumerator ShowBingoCircleParticleEffect(GridRow userGridRow, int lastRowPlayed)
    {
        if (_bingoCircleParticleEffect == null)
        {
            _bingoCircleParticleEffect = Instantiate(BingoCircleParticleEffectPrefabGetter, ScreenManager.GetAnimationCanvasTransform());
        }

        // Sized to 42% of the outline's sizeDelta and placed at the outline's position.
        _bingoCircleParticleEffect.GetComponent<RectTransform>().sizeDelta = userGridRow.BingoBingoOutline.GetComponent<RectTransform>().sizeDelta * 0.42f;

        _bingoCircleParticleEffect.transform.position = userGridRow.BingoBingoOutline.transform.position;
        // ShapeModule is a struct, but in Unity its setters write through to the particle system,
        // so changes to this copy take effect.
        var shape = _bingoCircleParticleEffect.GetComponent<ParticleSystem>().shape;

        // The offset grows with the row: lastRowPlayed 0 gives 150 and 2 gives 250. The same
        // vector serves as both shape position and scale.
        Vector3 particleEffectOffset = new Vector3(150 + 50 * lastRowPlayed, 0, 0);
        shape.position = particleEffectOffset;
        shape.scale = particleEffectOffset;
        // Activation waits until the end of the frame, after the size, position and shape have
        // been set.
        yield return new WaitForEndOfFrame();

        _bingoCircleParticleEffect.SetActive(true);
    }

    public void PlayBingoHideAnimation()
    {
        if (!_bingoProgressBar.gameObject.activeSelf)
            return;

        StartCoroutine(PlayBingoBingoHideAnimation());
    }

    private IEnumerator PlayBingoBingoHideAnimation()
    {
        // Normally waits for the word animation first. A skip or resign by the player forms no
        // word, so the wait drops to 0.
        float delay = WORD_FORMED_ANIM_TIME;
        MultiPlayerGame mpGame = StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame;
        MultiPlayerGame.LastPlayedMove lastPlayedMove = mpGame.GetLastPlayedSet(MultiPlayerGame.PlayerType.PLAYER);
        if (lastPlayedMove.LastMoveType == MultiPlayerGame.MoveType.SKIP || lastPlayedMove.LastMoveType == MultiPlayerGame.MoveType.RESIGN)
        {
            delay = 0.0f;
        }
        yield return new WaitForSeconds(delay);

        for (int i = 0; i < _bingoProgressBar.BingoCheckPoints.Length; i++)
        {
            BingoCheckPoint checkPoint = _bingoProgressBar.BingoCheckPoints[i];

            // Only lit checkpoints are animated, 0.1 s apart. Unlit ones are passed over with no
            // wait.
            if (checkPoint.EnableCheckPoint.activeSelf)
            {
                yield return new WaitForSeconds(0.1f);
                checkPoint.PlayDisableAnimation();
            }
        }
        // Matches the 0.3 s length of a checkpoint's disable sequence (0.1 s fade-out plus 0.2 s
        // fade-in).
        yield return new WaitForSeconds(0.3f);

        SoundController.instance.PlayBingoCheckPointLossSound();

        // Slides the bar to local y -100 over 0.5 s. When the tween is killed, it hides the bar,
        // restores the bar's start position and signals that the game action is complete.
        _bingoProgressBar.transform.DOLocalMoveY(-100, 0.5f).OnKill(() =>
        {
            ToggleBingoProgressBar(false);
            _bingoProgressBar.transform.localPosition = _bingoProgressBarStartPosition;
            GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnActionComplete);
        });
    }

    /// <summary>
    /// Deactivating the bar also resets all its checkpoints through BingoProgressBar.OnDisable.
    /// </summary>
    public void ToggleBingoProgressBar(bool showProgressBar)
    {
        _bingoProgressBar.gameObject.SetActive(showProgressBar);
    }

    /// <summary>
    /// Removes the reused effect objects, which sit under the animation canvas or a grid row rather
    /// than under this component, and stops any running sequence.
    /// </summary>
    private void OnDestroy()
    {
        Destroy(_bingoStarParticlePos);
        Destroy(_bingoCircleParticleEffect);
        StopAllCoroutines();
    }
    #endregion
}
