/*
 * Runs a list of game actions one at a time, always working on the head of the list. Setup copies
 * each action from a sequence asset; ExecuteSequence starts the head action's coroutine, and when
 * a blocking action raises completion the head is unhooked and removed and the next one starts.
 * Once the list is empty, SequenceCompleted is raised with the sequence name and a flag that is
 * true for sub-sequences.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Random = UnityEngine.Random;

public class GameActionSequence : MonoBehaviour {

    public string sequence;
    public List<GameAction> seq;

    public string requirements;


    public event Action<string,bool> SequenceCompleted;

    public void RaiseSequenceCompleted(string seqName, bool isSequenceCompleted = false)
    {
        SequenceCompleted?.Invoke(seqName,isSequenceCompleted);
    }

    public void Setup(GameActionSequenceScriptableObject ssObj,string sequenceName)
    {
        seq = new List<GameAction>();
        this.sequence = sequenceName;
        requirements = ssObj.requirements;

        foreach (GameAction gameActionFromObject in ssObj.actionsList)
        {
            //Making a copy of all game actions so that each node has a copy stored for itself 
            seq.Add(Instantiate(gameActionFromObject));
        }
    }


    /// <summary>
    /// Called on a blocking action's completion and when a head action's requirement fails. With
    /// two actions, finishing the first removes it and starts the second; finishing the second
    /// removes it, ExecuteSequence finds the list empty and routes back here, which raises
    /// SequenceCompleted.
    /// </summary>
    public void CompletedAGameActionInSeq()
    {
        //Clear the co routine reference
        currentActionLogicCoroutine = null;
        
        if (seq == null || seq.Count == 0)
        {
            RaiseSequenceCompleted(this.sequence);
            return;
        }

        // Handlers are removed before RemoveAt so the dropped copy no longer calls back into this
        // sequence.
        seq[0].GameActionCompleted -= CompletedAGameActionInSeq;
        seq[0].GameActionSkipped -= SkippedCurrentGameAction;

        seq.RemoveAt(0);
        ExecuteSequence();
    }
    
    /// <summary>
    /// Same flow as CompletedAGameActionInSeq, but keeps the sub-sequence flag so completion is
    /// reported with true.
    /// </summary>
    public void CompletedAGameActionInSubSeq()
    {
        //Clear the co routine reference
        currentActionLogicCoroutine = null;
        
        if (seq == null || seq.Count == 0)
        {
            RaiseSequenceCompleted(this.sequence,true);
            return;
        }
        
        seq[0].GameActionCompleted -= CompletedAGameActionInSubSeq;
        seq[0].GameActionSkipped -= SkippedCurrentGameAction;

        seq.RemoveAt(0);
        ExecuteSequence(true);
    }

    /// <summary>
    /// Stops the coroutine so any steps left in the skipped action's enumerator do not run after
    /// the skip has completed it.
    /// </summary>
    void SkippedCurrentGameAction()
    {
        if (currentActionLogicCoroutine != null)
        {
            StopCoroutine(currentActionLogicCoroutine);
            currentActionLogicCoroutine = null;
        }
    }

    /// <summary>
    /// Uses the same Class.Method or !Class.Method format as GameAction, but has no global skip
    /// check and always resolves with Type.GetType; errors are logged and give false.
    /// </summary>
    public bool CheckIfRequirementMet()
    {
        //No requirements , so return true
        if (string.IsNullOrEmpty(this.requirements))
        {
            return true;
        }

        bool retVal = false;
        try
        {
            requirements = requirements.Trim();
            bool shouldInvert = !string.IsNullOrEmpty(requirements[0].ToString()) && requirements[0].Equals('!');
            string[] reqArray = requirements.Split(new char[] {'.'});
            string className = reqArray[0];
            if (shouldInvert)
            {
                className = reqArray[0].Replace("!","");
            }
            
            Type type = Type.GetType(className);
            MethodInfo method = type.GetMethod(reqArray[1],
                BindingFlags.Static | BindingFlags.Public);
            retVal = (bool) method.Invoke(null,null);
            if (shouldInvert)
            {
                retVal = !retVal;
            }
        }
        catch (Exception exception)
        {
            PSGameUtil.LogException("GameActionSequence", "CheckIfRequirementMet",
                "Exception in GameActionSequence: ", exception);
        }
        
        return retVal;
    }
    
    /// <summary>
    /// Handle of the head action's coroutine, cleared on each completion and, in this class, used
    /// only to stop it on skip.
    /// </summary>
    private Coroutine currentActionLogicCoroutine = null;
    
    public void ExecuteSequence(bool isSubSequence = false)
    {
        if (seq != null && seq.Count > 0)
        {
            // A head action that is already executing is left alone, so repeated calls do not
            // start it twice.
            if (!seq[0].isExecuting)
            {
                if (seq[0].CheckIfRequirementMet())
                {
                    // In this class, only blocking actions hook completion, so only they move the
                    // sequence forward from here.
                    if (seq[0].blocking)
                    {
                        if (isSubSequence)
                        {
                            seq[0].GameActionCompleted += CompletedAGameActionInSubSeq;
                        }
                        else
                        {
                            seq[0].GameActionCompleted += CompletedAGameActionInSeq;
                        }    
                    }
                    
                    seq[0].StartGameAction(isSubSequence);
                    seq[0].GameActionSkipped += SkippedCurrentGameAction;
                    GameAction startedAction = seq[0];
                    Coroutine startedRoutine = StartCoroutine(startedAction.GameActionLogicEnumerator());
                    // The first step may finish the action and start the next one, which then owns the handle.
                    if (seq.Count > 0 && seq[0] == startedAction)
                    {
                        currentActionLogicCoroutine = startedRoutine;
                    }
                }
                else
                {
                    // An action whose requirement fails is treated as completed and removed
                    // without starting.
                    CompletedGameAction(isSubSequence);
                }
            }
        }
        else
        {
            CompletedGameAction(isSubSequence);
        }
    }

    private void CompletedGameAction(bool isSubSequence)
    {
        if(!isSubSequence)
        {
          CompletedAGameActionInSeq();
        }
        else
        {
            CompletedAGameActionInSubSeq();
        }
    }

    public delegate void Action();
}
