/*
 * Finds every GameAction subclass in the executing assembly by reflection; IsSubclassOf includes
 * indirect subclasses and excludes GameAction itself.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class GameActionHelper
{
    public static System.Type[] GetGameActionTypes()
    {
        Type[] types = System.Reflection.Assembly.GetExecutingAssembly().GetTypes();
        return types.Cast<Type>().Where(type => type.IsSubclassOf(typeof(GameAction))).ToArray();

    }

}
