/*
 * Waits a number of seconds, then completes. The duration comes from param1, and when that is zero
 * or unparsable and param2 is set, from a static method named in param2.
 */
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

public class WaitForTimeGameAction : GameAction
{
    private float durationInSecs;

    public override IEnumerator GameActionLogicEnumerator()
    {
        if (!float.TryParse(param1, out durationInSecs))
        {
            durationInSecs = 0f;
        }

        // For example, param1 "1.5" waits 1.5 s, while param1 "0" with param2 "Foo.Bar" waits for
        // the value Foo.Bar() returns.
        if (durationInSecs == 0f && !string.IsNullOrEmpty(param2))
        {
            ParseDurationFromRuntime();
        }

        yield return new WaitForSeconds(durationInSecs);
        GameActionLogic();
        isCompleted = true;
        OnGameActionCompleted();
        yield return null;
    }

    private void ParseDurationFromRuntime()
    {
        // Element 0 is the type name and element 1 the method name, so a type name containing a
        // dot does not split as intended. The method must be public, static and parameterless, and
        // must return a float for the cast to work.
        string[] runtimeExp = param2.Split('.');
        Type t = Type.GetType(runtimeExp[0]);
        MethodInfo method =
            t.GetMethod(runtimeExp[1],
                BindingFlags.Static | BindingFlags.Public);
        durationInSecs = (float)method.Invoke(null, null);
    }
}
