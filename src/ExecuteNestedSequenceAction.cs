/*
 * Runs another action sequence, named in param1, as a sub-sequence and stays in progress until
 * that sequence reports completion. The handler for the sequence-complete event is attached in
 * StartGameAction and removed after the wait, before completion is raised.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExecuteNestedSequenceAction : GameAction
{
    public override void StartGameAction(bool isPartOfSubSequence = false)
    {
        base.StartGameAction(isPartOfSubSequence);
        GameEvents.OnSequenceComplete += OnSequenceComplete;
    }

    public override IEnumerator GameActionLogicEnumerator()
    {
        GameActionLogic();
        yield return new WaitUntil(() => this.isCompleted);
        GameEvents.OnSequenceComplete -= OnSequenceComplete;
        OnGameActionCompleted();
        yield return null;
    }

    public override void GameActionLogic()
    {
        // An action already inside a sub-sequence completes at once, so nesting goes one level
        // deep.
        if (string.IsNullOrEmpty(param1) || ActionSequenceManager.Instance == null || IsPartOfSubSequence)
        {
            isCompleted = true;
            return;
        }

        ActionSequenceManager.Instance.ExecuteSubSequence(param1);
    }

    void OnSequenceComplete(string seqName)
    {
        if (ActionSequenceManager.Instance.IsSequenceCompleted(param1))
        {
            this.isCompleted = true;
        }
    }
}
