/*
 * Runs named action sequences one at a time on a shared executor object, with a separate
 * single-slot lane for sub-sequences; a request that arrives while its lane is busy is queued and
 * started when the running one completes. Each run adds a GameActionSequence component to the
 * executor, configured from a scriptable object found by name in the executor's seqList. The
 * manager subscribes to that component's completion and marks the name IN_PLAY. On completion it
 * records COMPLETE, raises a global event, destroys the component and dequeues the next name. The
 * skip event sets GlobalSkipActionsFlag only while some sequence is in play; completing or killing
 * a main sequence clears it.
 */
using Newtonsoft.Json;
using WellaLor;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Serializable data shapes: a map of sequence name to sequence, each sequence being an ordered
/// list of actions plus a requirements string, and each action carrying up to five string
/// parameters and flags.
/// </summary>
[Serializable]
public class GameActionSequencesData
{
    public Dictionary<string, GameActionSequenceData> sequences = null;
}

[Serializable]
public class GameActionSequenceData
{
    public List<GameActionData> sequence = null;
    public string requirements = "";
}

[Serializable]
public class GameActionData
{
    public string action = "";
    public string param1 = "";
    public string param2 = "";
    public string param3 = "";
    public string param4 = "";
    public string param5 = "";
    public string requirement = "";
    public bool blocking = false;
    public bool isSkippable = false;
}

public class ActionSequenceManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awoken ActionSequenceManager.
    /// </summary>
    private static ActionSequenceManager instance;
    private const string GAME_ACTIONS_EXECUTOR = "GameActionsExecutor";
    public GameObject gameActionsExecutor;
    /// <summary>
    /// seqComp runs the main lane and subSeqComp the sub-sequence lane; a non-null value means that
    /// lane is busy and new requests for it are queued.
    /// </summary>
    private GameActionSequence seqComp, subSeqComp;

    public Queue<string> seqQueue = new Queue<string>();
    public Queue<string> subSeqQueue = new Queue<string>();

    /// <summary>
    /// Keyed by sequence name; a name that is absent reads as NONE. KillAllSequences replaces it
    /// with a new dictionary, and ExecuteSequence does too when it has to create the executor.
    /// </summary>
    private Dictionary<string, ActionExecutionStatus> _actionExecutionStatuses = new Dictionary<string, ActionExecutionStatus>();
    public event Action<string> SequenceCompleted;
    public bool GlobalSkipActionsFlag { get; private set; } = false;

    /// <summary>
    /// Creates the component through GameManager when none is registered, then returns instance,
    /// which holds a value only if the added component's Awake has already run.
    /// </summary>
    public static ActionSequenceManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameManager.Instance.AddMonoBehaviour<ActionSequenceManager>();
            }

            return instance;
        }
    }

    private PopupScreen currentlyShownPopupScreen;

    public PopupScreen CurrentlyShownPopupScreen
    {
        get { return currentlyShownPopupScreen ; }
        set { currentlyShownPopupScreen = value; }
    }

    private TweenedScreen currentlyActiveScreen;

    public TweenedScreen CurrentlyActiveScreen
    {
        get { return currentlyActiveScreen; }
        set { currentlyActiveScreen = value; }
    }

    private GameAction currentlyActiveGameAction;

    public GameAction CurrentlyActiveGameAction
    {
        get { return currentlyActiveGameAction; }
        set { currentlyActiveGameAction = value; }
    }

    private bool _disableSequence;

    public bool DisableSequence
    {
        get { return _disableSequence; }
        set { _disableSequence = value; }
    }

    public delegate void Action();

    public enum ActionExecutionStatus
    {
        NONE = 0,
        COMPLETE = 1,
        IN_PLAY = 2,
        NOT_STARTED = 3,
    }

    /// <summary>
    /// Loads the executor prefab by asset name from the "common" group on first use and stores it
    /// in gameActionsExecutor.
    /// </summary>
    GameObject GameActionsExecutorObject
    {
        get
        {
            if (gameActionsExecutor == null)
            {
                gameActionsExecutor = (GameObject)WordOnAssetLoader.LoadAsset(gameActionsExecutor, PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, GAME_ACTIONS_EXECUTOR, "common", false);
            }
            return gameActionsExecutor;
        }
    }

    public void RaiseSequenceCompleted(string seqName)
    {
        SequenceCompleted?.Invoke(seqName);
    }

    void Awake()
    {
        instance = this;

        GameEvents.OnSkipSkippableActionsInCurrentSequence += SkipSkippableActionsInCurrentSequence;
    }

    private void OnDestroy()
    {
        GameEvents.OnSkipSkippableActionsInCurrentSequence -= SkipSkippableActionsInCurrentSequence;
    }

    void Start()
    {
        if (gameActionsExecutor == null)
        {
            // The getter first stores the loaded prefab in gameActionsExecutor, then this
            // assignment replaces it with the instantiated child copy, which is the object
            // sequence components get added to.
            gameActionsExecutor = Instantiate(GameActionsExecutorObject, transform);
        }
        _actionExecutionStatuses = new Dictionary<string, ActionExecutionStatus>();
    }

    public ActionExecutionStatus GetSequenceStatus(string sequenceName)
    {
        if (_actionExecutionStatuses.ContainsKey(sequenceName))
            return _actionExecutionStatuses[sequenceName];

        return ActionExecutionStatus.NONE;
    }

    public bool IsSequenceCompleted(string sequence)
    {
        if (_actionExecutionStatuses.ContainsKey(sequence))
        {
            if (_actionExecutionStatuses[sequence] == ActionExecutionStatus.COMPLETE)
                return true;
        }

        return false;
    }

    public bool IsSequenceInPlay(string sequence)
    {
        if (_actionExecutionStatuses != null)
        {
            if (_actionExecutionStatuses.ContainsKey(sequence))
            {
                if (_actionExecutionStatuses[sequence] == ActionExecutionStatus.IN_PLAY)
                    return true;
            }
        }

        return false;
    }

    public bool IsAnySequenceInPlay()
    {
        if (_actionExecutionStatuses != null)
        {
            foreach (var item in _actionExecutionStatuses)
            {
                if (item.Value == ActionExecutionStatus.IN_PLAY)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Scans the whole list without stopping, so if several entries share a name the last one wins;
    /// returns null when the executor, its component or the list is missing or has no match.
    /// </summary>
    private GameActionSequenceScriptableObject getGameActionScriptableObject(string inSeqName)
    {
        GameActionSequenceScriptableObject seq = null;

        if (gameActionsExecutor != null)
        {
            GameActionExecutor executorComp = gameActionsExecutor.GetComponent<GameActionExecutor>();
            if (executorComp != null && executorComp.seqList != null && executorComp.seqList.Count > 0)
            {
                foreach (var item in executorComp.seqList)
                {
                    if (item.sequenceName == inSeqName)
                    {
                        seq = item;

                    }
                }
            }
        }
        return seq;
    }

    /// <summary>
    /// An empty name is only logged, and is still passed on to ExecuteSequence or
    /// ExecuteSubSequence.
    /// </summary>
    private void ExecuteNextSequenceInQueue(string seqToExecute = "", bool isSubSequence = false)
    {
        if (string.IsNullOrEmpty(seqToExecute))
        {
            PSGameUtil.LoggerError("ActionSequenceManager", "ExecuteNextSequenceInQueue", "Trying to execute a empty sequence : Either fix or check the issue.");
        }
        if (!isSubSequence)
        {
            ExecuteSequence(seqToExecute);
        }
        else
        {
            ExecuteSubSequence(seqToExecute);
        }
    }

    /// <summary>
    /// Completion handler for both lanes. The status becomes COMPLETE and the global event fires
    /// for any name, but the lane is freed and the next queued name started only when the name
    /// matches the lane's current component.
    /// </summary>
    private void OnSequenceCompletedInQueue(string seqName, bool isSubSequence = false)
    {
        if (_actionExecutionStatuses.ContainsKey(seqName))
        {
            _actionExecutionStatuses[seqName] = ActionExecutionStatus.COMPLETE;
        }
        else
        {
            _actionExecutionStatuses.Add(seqName, ActionExecutionStatus.COMPLETE);
        }

        if (isSubSequence)
        {
            GameEvents.RaiseOnSequenceComplete(seqName);
            // A completion whose name doesn't match the running sub-sequence stops here, leaving
            // subSeqComp and the sub queue untouched.
            if (subSeqComp == null || subSeqComp.sequence != seqName)
                return;
            subSeqComp.SequenceCompleted -= OnSequenceCompletedInQueue;
            Destroy(subSeqComp);
            subSeqComp = null;

            if (subSeqQueue != null && subSeqQueue.Count > 0)
            {
                var seqToExecute = subSeqQueue.Dequeue();
                if (!string.IsNullOrEmpty(seqToExecute))
                {
                    ExecuteNextSequenceInQueue(seqToExecute, true);
                }
            }
        }
        else
        {
            GameEvents.RaiseOnSequenceComplete(seqName);
            if (seqComp == null || seqComp.sequence != seqName)
                return;
            seqComp.SequenceCompleted -= OnSequenceCompletedInQueue;
            Destroy(seqComp);
            seqComp = null;

            if (seqQueue != null && seqQueue.Count > 0)
            {
                var seqToExecute = seqQueue.Dequeue();
                if (!string.IsNullOrEmpty(seqToExecute))
                {
                    ExecuteNextSequenceInQueue(seqToExecute, false);
                }
            }

            //this reduntant step is to avoid the scenario in which previous sequence skippable actions calls are carried
            //to next sequence
            GlobalSkipActionsFlag = false;
        }
    }

    /// <summary>
    /// The argument is stored directly in DisableSequence, so passing true makes later
    /// ExecuteSequence calls return without running or queuing; ExecuteSubSequence does not check
    /// it.
    /// </summary>
    public void ToggleSequence(bool enable)
    {
        DisableSequence = enable;
    }
    
    /// <summary>
    /// Empties both queues, forgets every status (all names read NONE afterwards), destroys both
    /// running components and clears the skip flag.
    /// </summary>
    public void KillAllSequences()
    {
        seqQueue.Clear();
        subSeqQueue.Clear();
        _actionExecutionStatuses = new Dictionary<string, ActionExecutionStatus>();
        Destroy(seqComp);
        Destroy(subSeqComp);
        seqComp = null;
        subSeqComp = null;

        GlobalSkipActionsFlag = false;
    }
    
    /// <summary>
    /// Acts only when a main sequence is running: its status is removed rather than set to
    /// COMPLETE, the next queued main sequence is started, and then any running sub-sequence and
    /// the whole sub queue are dropped.
    /// </summary>
    public void KillCurrentSequence()
    {
        if (seqComp != null)
        {
            if (_actionExecutionStatuses.ContainsKey(seqComp.sequence))
            {
                _actionExecutionStatuses.Remove(seqComp.sequence);
            }
            seqComp.SequenceCompleted -= OnSequenceCompletedInQueue;
            Destroy(seqComp);
            seqComp = null;

            if (seqQueue != null && seqQueue.Count > 0)
            {
                var seqToExecute = seqQueue.Dequeue();
                if (!string.IsNullOrEmpty(seqToExecute))
                {
                    ExecuteNextSequenceInQueue(seqToExecute, false);
                }
            }

            if (subSeqComp != null)
            {
                if (_actionExecutionStatuses.ContainsKey(subSeqComp.sequence))
                {
                    _actionExecutionStatuses.Remove(subSeqComp.sequence);
                }

                Destroy(subSeqComp);
                subSeqComp = null;
                subSeqQueue.Clear();
            }

            GlobalSkipActionsFlag = false;
        }
    }

    /// <summary>
    /// Unlike ExecuteSequence, this lane skips the DisableSequence and requirement checks; if the
    /// name is already in play it logs and returns without starting a queued sub-sequence.
    /// </summary>
    public void ExecuteSubSequence(string seqName)
    {

        if (subSeqComp == null)
        {

            GameActionSequenceScriptableObject gameActionSeqCfg = getGameActionScriptableObject(seqName);
            if (IsSequenceInPlay(seqName))
            {
                PSGameUtil.LoggerError("ActionSequenceManager", "ExecuteSubSequence", "Sequence already in play");
                return;
            }
            subSeqComp = gameActionsExecutor.AddComponent<GameActionSequence>();
            subSeqComp.Setup(gameActionSeqCfg, seqName);
            subSeqComp.SequenceCompleted += OnSequenceCompletedInQueue;

            // The name is marked IN_PLAY before the run starts, so the COMPLETE written by the
            // completion handler is never overwritten by this line.
            _actionExecutionStatuses[seqName] = ActionExecutionStatus.IN_PLAY;

            subSeqComp.ExecuteSequence(true);
        }
        else
        {
            subSeqQueue.Enqueue(seqName);
        }
    }

    /// <summary>
    /// For example, with sequence A running, a call for B queues B; when A completes, B is dequeued
    /// and run through this method again, which checks the disable flag and the requirement once
    /// more.
    /// </summary>
    public void ExecuteSequence(string seqName)
    {
        if (DisableSequence)
        {
            // A request made while disabled is dropped, not queued.
            return;
        }

        if (seqComp == null)
        {
            if (gameActionsExecutor == null)
            {
                gameActionsExecutor = Instantiate(GameActionsExecutorObject, transform);
                _actionExecutionStatuses = new Dictionary<string, ActionExecutionStatus>();
            }

            GameActionSequenceScriptableObject gameActionSeqCfg = getGameActionScriptableObject(seqName);

            // A name already in play is not restarted; the next queued name is tried instead so
            // the queue keeps moving.
            if (IsSequenceInPlay(seqName))
            {
                PSGameUtil.LoggerError("ActionSequenceManager", "ExecuteSequence", "Sequence already in play");
                var seqToExecute = seqQueue.Count > 0 ? seqQueue.Dequeue() : "";
                if (!string.IsNullOrEmpty(seqToExecute))
                    ExecuteNextSequenceInQueue(seqToExecute, false);
                return;
            }
            seqComp = gameActionsExecutor.AddComponent<GameActionSequence>();
            seqComp.Setup(gameActionSeqCfg, seqName);

            // A failed requirement discards the sequence with no status recorded and moves on
            // to the next queued one.
            if (!seqComp.CheckIfRequirementMet())
            {
                Destroy(seqComp);
                seqComp = null;
                var seqToExecute = seqQueue.Count > 0 ? seqQueue.Dequeue() : "";
                if (!string.IsNullOrEmpty(seqToExecute))
                    ExecuteNextSequenceInQueue(seqToExecute, false);
                return;
            }

            seqComp.SequenceCompleted += OnSequenceCompletedInQueue;

            _actionExecutionStatuses[seqName] = ActionExecutionStatus.IN_PLAY;

            seqComp.ExecuteSequence(false);
        }
        else
        {
            seqQueue.Enqueue(seqName);
        }
    }

    /// <summary>
    /// Lets code that is not a MonoBehaviour run a coroutine on this component, so the coroutine
    /// stops if this object is destroyed or disabled.
    /// </summary>
    public Coroutine ExecuteCoroutine(IEnumerator coroutine)
    {
        return StartCoroutine(coroutine);
    }


    /// <summary>
    /// Reached through GameEvents; a skip request made while nothing is IN_PLAY is ignored rather
    /// than kept for a later sequence.
    /// </summary>
    private void SkipSkippableActionsInCurrentSequence()
    {
        if (IsAnySequenceInPlay())
        {
            GlobalSkipActionsFlag = true;
        }
    }
}
