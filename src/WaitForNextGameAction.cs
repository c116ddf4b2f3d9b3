/*
 * Holds a sequence until a GameActionType whose name equals param1 is raised, or until param2
 * seconds have passed. Subscribing happens in StartGameAction and unsubscribing after the wait. An
 * empty param1 completes at once.
 */
using System.Collections;
using UnityEngine;

public class WaitForNextGameAction : GameAction
{
    private float _durationInSecs;

    public override void StartGameAction(bool isSubSequence = false)
    {
        base.StartGameAction(isSubSequence);
        GameEvents.OnGameActionRaised += OnEventReceived;
    }

    public void OnEventReceived(Constants.GameActionType param)
    {
        // The enum value's name must match param1 exactly; for example, "OnActionComplete" matches
        // that value.
        if (this != null && param.ToString() == param1)
            isCompleted = true;
    }

    public override IEnumerator GameActionLogicEnumerator()
    {
        GameActionLogic();
        yield return new WaitUntil(() => isCompleted);
        GameEvents.OnGameActionRaised -= OnEventReceived;
        OnGameActionCompleted();
        yield return null;
    }

    void GameActionLogic()
    {
        // When param1 names an event, the timer only starts if param2 is given; otherwise only the
        // event can complete the action.
        if (string.IsNullOrEmpty(param1))
            isCompleted = true;
        else if (!string.IsNullOrEmpty(param2))
            ActionSequenceManager.Instance.ExecuteCoroutine(SetIsCompletedTrue());
    }

    IEnumerator SetIsCompletedTrue()
    {
        // A param2 that is empty or not a float gives a zero-second wait.
        if (string.IsNullOrEmpty(param2)
            || !float.TryParse(param2, out _durationInSecs))
            _durationInSecs = 0;

        yield return new WaitForSeconds(_durationInSecs);
        if (this != null)
            isCompleted = true;

        yield return null;
    }
}
