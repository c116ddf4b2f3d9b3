using System;

/// <summary>
/// Marks a class whose log lines carry its own scope (the class name).
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class AddLogScopeAttribute : Attribute
{
}
