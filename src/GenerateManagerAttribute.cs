using System;

/// <summary>
/// Marks a class as one of the game's managers: when it is created, whether it is a singleton and
/// whether it joins the job manager's load chain.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class GenerateManagerAttribute : Attribute
{
    public EManagerOccurence occurence { get; set; } = EManagerOccurence.GAME;
    public bool isSingleton { get; set; }
    public bool AddManagerToJobManager { get; set; }
}
