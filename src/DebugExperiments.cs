/*
 * Builds a snapshot that maps each experiment name, taken from the public static string constants
 * of Experiments, to the variant ExperimentWrapper reports for it. It also sets a flag once that
 * snapshot exists.
 */
using System.Collections.Generic;
using System.Reflection;
using ObsaRio.Scripts;
using UnityEngine;

public class DebugExperiments
{
    static bool debugExperimentsLoaded = false;
    static List<string> expNames = new List<string>();
    static Dictionary<string, int> experimentToChosenVariantMapping;

    public static Dictionary<string, int> ExperimentToChosenVariantMapping
    {
        get { return experimentToChosenVariantMapping; }
    }

    public static bool DebugExperimentsLoaded
    {
        get { return debugExperimentsLoaded; }
    }

    public static void LoadOrResetExperiments()
    {
        // Names are gathered by reflection only once and cached. Later calls only rebuild the
        // mapping, so two constants sharing a value would make Add throw on every call.
        if (expNames.Count == 0)
        {
            expNames = ExtensionMethod.GetAllConstantValuesWithScope<string>(typeof(Experiments), BindingFlags.Public | BindingFlags.Static);
        }
        experimentToChosenVariantMapping = new Dictionary<string, int>();
        foreach (var item in expNames)
        {
            experimentToChosenVariantMapping.Add(item, ExperimentWrapper.Instance.GetChosenVariant(item));
        }
        debugExperimentsLoaded = true;
    }
}
