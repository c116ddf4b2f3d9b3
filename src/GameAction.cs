/*
 * Base asset for one step of an action sequence, holding five string parameters, flags and an
 * optional requirement. A runner calls StartGameAction, then runs GameActionLogicEnumerator as a
 * coroutine; the default enumerator runs GameActionLogic, marks the action completed and raises
 * GameActionCompleted in its first step. Skippable actions listen for the sequence-wide skip
 * event, which raises GameActionSkipped and then completion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable] 
public class GameAction : ScriptableObject {
	public delegate void Action();
	public  event Action GameActionCompleted;

	public void RaiseGameActionCompleted()
	{
		GameActionCompleted?.Invoke();
	}

	public  event Action GameActionSkipped;

	public void RaiseGameActionSkipped()
	{
		GameActionSkipped?.Invoke();
	}

	public bool IsPartOfSubSequence = false;
	public bool isCompleted = false;
	public bool blocking = false;
	public bool isExecuting = false;
	public string param1 = "";
	public string param2 = "";
	public string param3 = "";
	public string param4 = "";
	public string param5 = "";
	public bool isSkippable = false;
	public string requirement = "";

	public virtual void StartGameAction(bool isPartOfSubSequence = false)
	{
		if (isSkippable)
		{
			GameEvents.OnSkipSkippableActionsInCurrentSequence +=
				OnGameActionSkippedBeforeCompletion;
		}

		isExecuting = true;
		IsPartOfSubSequence = isPartOfSubSequence;
	}

	public void OnGameActionCompleted()
	{
		isExecuting = false;
		RaiseGameActionCompleted();
	}
	
	protected virtual void OnGameActionSkippedBeforeCompletion()
	{
		GameEvents.OnSkipSkippableActionsInCurrentSequence -=
			OnGameActionSkippedBeforeCompletion;
		// Skipped is raised before completion so a listening sequence can stop this action's
		// coroutine before it moves on.
		RaiseGameActionSkipped();
		isCompleted = true;
		OnGameActionCompleted();
	}

	//This function must be overridden by children with the logic of the game action
	public virtual void GameActionLogic()
	{
	}

	/// <summary>
	/// Skippable actions fail this check while the global skip flag is on. Otherwise the
	/// requirement has the form Class.Method, optionally prefixed with ! to invert, naming a public
	/// static parameterless method that returns bool. For "!A.B" the class A is resolved, B is
	/// invoked and its result negated. Any exception, such as from a missing dot or a result that
	/// is not bool, is logged and gives false.
	/// </summary>
	public bool CheckIfRequirementMet()
	{
		//Skipping this action since global skip is turned on
		if (ActionSequenceManager.Instance.GlobalSkipActionsFlag && isSkippable)
		{
			return false;
		}
		
		//No requirements , so return true
		if (string.IsNullOrEmpty(this.requirement))
		{
			return true;
		}

		bool retVal = false;
		try
		{
			requirement = requirement.Trim();
			bool shouldInvert = !string.IsNullOrEmpty(requirement[0].ToString()) && requirement[0].Equals('!');
			string[] reqArray = requirement.Split(new char[] {'.'});
			string className = reqArray[0];
			if (shouldInvert)
			{
				className = reqArray[0].Replace("!","");
			}

			MethodInfo method;
			if (Experiments.ReflectionOpts == 0)
			{
				Type type = Type.GetType(className);
				method = type.GetMethod(reqArray[1],
					BindingFlags.Static | BindingFlags.Public);
			}
			else
			{
				method = ReflectionHandler.GetPublicMethodInfo(className, reqArray[1]);
			}
			
			retVal = (bool) method.Invoke(null,null);
			if (shouldInvert)
			{
				retVal = !retVal;
			}
		}
		catch (Exception exception)
		{
			PSGameUtil.LogException("GameAction", "CheckIfRequirementMet",
				"Exception in GameAction: ", exception);
		}

		return retVal;
	}

	public virtual IEnumerator GameActionLogicEnumerator()
	{
		GameActionLogic();
		isCompleted = true;
		OnGameActionCompleted();
		yield return null;
	}
}
