using System.Text;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One experiment arm: Name is its index in the config list and Prob is its share of traffic.
/// </summary>
public class Variant
{
    public const string DELIMITER_FOR_VARIANTS = "[@]";

    private int name;
    private float prob;

    public int Name { get => this.name; }

    public float Prob { get => this.prob; }

    /// <summary>
    /// Uses the format name|prob; Deserialise splits on the same separator, so the two must stay in
    /// step.
    /// </summary>
    private string Serialise()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(name.ToString());
        sb.Append("|");
        sb.Append(prob.ToString());
        return sb.ToString();
    }

    private static Variant Deserialise(string data)
    {
        string[] parts = data.Split('|');
        Variant vrn = new Variant();
        int.TryParse(parts[0], out vrn.name);
        float.TryParse(parts[1], out vrn.prob);

        return vrn;
    }

    public static Variant DecodeFromConfig(int index, string value)
    {
        Variant vrn = new Variant();
        vrn.name = index;
        // A value that fails to parse leaves prob at 0, so that arm is never chosen.
        float.TryParse(value, out vrn.prob);
        return vrn;
    }

    public static List<string> Serialise(List<Variant> variants)
    {
        List<string> serialisedList = new List<string>();
        foreach (Variant vrn in variants)
        {
            serialisedList.Add(vrn.Serialise());
        }

        return serialisedList;
    }

    public static List<Variant> Deserialise(List<string> variantList)
    {
        List<Variant> vrnList = new List<Variant>();
        foreach (string vrn in variantList)
        {
            vrnList.Add(Deserialise(vrn));
        }

        return vrnList;
    }

}

public class Experiment
{
    string expName;
    int version;
    int gaDim;
    int chosenVariant;
    int iosSwitch;
    int androidSwitch;
    List<Variant> variants;

    public Experiment()
    {
        expName = "";
        version = 0;
        this.gaDim = -1;
        chosenVariant = 0;
        this.iosSwitch = 1;
        this.androidSwitch = 1;
        this.variants = new List<Variant>();
    }

    public string ExpName { get => expName; set => expName = value; }
    public int Version { get => version; set => version = value; }

    public int GaDim { get => gaDim; set => gaDim = value; }

    public int IosSwitch { get => iosSwitch; set => iosSwitch = value; }
    public int AndroidSwitch { get => androidSwitch; set => androidSwitch = value; }

    public int ChosenVariant { get => this.chosenVariant; set => this.chosenVariant = value; }

    public List<Variant> Variants { get => this.variants; }

    /// <summary>
    /// Unity Remote Config value format- {experimentName}:{experimentVersion}:{gaDimension}:{androidSwitch}:{iosSwitch}:{'control_probability','var1_probability','var2_probability','var3_probability','var4_probability',------}
    /// for only control var -> just {'1.0'} is supplied for variants. For various variants -> 'var1_probability','var2_probability','var3_probability','var4_probability',---- supplied.
    /// Example0 : experimentName:0:9:1:1:{'0.5','0.2','0.3'}
    /// Example 1 : experiment:3:9:1:1:{'1.0'}
    /// </summary>

    public static Experiment DecodeFromConfig(string expString)
    {
        // A config string with fewer than six colon-separated fields yields null.
        string[] parts = expString.Split(':');
        if (parts.Length >= 6)
        {
            Experiment exp = new Experiment();
            exp.expName = parts[0];
            int.TryParse(parts[1], out exp.version);
            int.TryParse(parts[2], out exp.gaDim);
            int.TryParse(parts[3], out exp.androidSwitch);
            int.TryParse(parts[4], out exp.iosSwitch);
            // To remove {}, since remote config returns input string along with {}
            string[] variantParts = parts[5].Trim('{', '}').Split(',');
            for (int i = 0; i < variantParts.Length; i++)
            {
                Variant vrn = Variant.DecodeFromConfig(i, variantParts[i]);
                exp.variants.Add(vrn);
            }

            return exp;
        }

        return null;
    }





    /// <summary>
    /// User format - {experimentName}:{experimentVersion}:{assignedVariant}
    /// Example : experimentName:0:1
    /// </summary>
    public static Experiment DecodeFromUser(string expString)
    {
        string[] parts = expString.Split(':');
        if (parts.Length >= 3)
        {
            Experiment exp = new Experiment();
            exp.expName = parts[0];
            int.TryParse(parts[1], out exp.version);
            int.TryParse(parts[2], out exp.chosenVariant);
            return exp;
        }

        return null;
    }

    public bool CheckAllowed()
    {
        bool allowed = true;

        // A negative version turns off the platform switches, so the experiment counts as allowed
        // everywhere.
        if (version < 0)
            return true;

        if (Application.platform == RuntimePlatform.Android)
        {
            allowed = allowed && androidSwitch == 1;

        }

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            allowed = allowed && iosSwitch == 1;
        }

        return allowed;

    }

    /// <summary>
    /// Value to be read by user before deciding which variant to be used for experiment. This value returns a safe value (0) in cases when the experiment itself eshouldn't be running
    /// </summary>
    public int GetChosenVariant()
    {
        bool allowed = CheckAllowed();
        if (!allowed)
            return 0;

        if (chosenVariant == 0)
            return 0;

        return this.chosenVariant;
    }

    /// <summary>
    /// Fields are separated by semicolons, and Deserialise reads them back by fixed position, so
    /// the two must keep the same order.
    /// </summary>
    public string Serialise()
    {
        StringBuilder serialisedObject = new StringBuilder();
        serialisedObject.Append(this.expName);
        serialisedObject.Append(";");
        serialisedObject.Append(this.version.ToString());
        serialisedObject.Append(";");
        string serialisedVarnts = PSUtil.ConvertStringListToString(Variant.Serialise(variants), Variant.DELIMITER_FOR_VARIANTS);
        serialisedObject.Append(serialisedVarnts);
        serialisedObject.Append(";");
        serialisedObject.Append(chosenVariant.ToString());
        serialisedObject.Append(";");
        serialisedObject.Append(gaDim.ToString());
        serialisedObject.Append(";");
        serialisedObject.Append(androidSwitch.ToString());
        serialisedObject.Append(";");
        serialisedObject.Append(iosSwitch.ToString());
        
        return serialisedObject.ToString();
    }

    public static Experiment Deserialise(string data)
    {
        string[] serialisedObject = data.Split(';');
        Experiment deserialisedObject = new Experiment();
        deserialisedObject.expName = serialisedObject[0];
        int.TryParse(serialisedObject[1], out deserialisedObject.version);
        deserialisedObject.variants = Variant.Deserialise(PSUtil.ConvertStringToStringList(serialisedObject[2], Variant.DELIMITER_FOR_VARIANTS));
        int.TryParse(serialisedObject[3], out deserialisedObject.chosenVariant);
        int.TryParse(serialisedObject[4], out deserialisedObject.gaDim);
        int.TryParse(serialisedObject[5], out deserialisedObject.androidSwitch);
        int.TryParse(serialisedObject[6], out deserialisedObject.iosSwitch);

        return deserialisedObject;
    }

    /// <summary>
    /// Walks the cumulative probabilities. Example: probs 0.5, 0.2, 0.3 and a random value of 0.6
    /// gives variant 1. If the probabilities add up to less than the random value, control (0) is
    /// used.
    /// </summary>
    public int AllocateVariant()
    {
        bool allowed = CheckAllowed();
        if (!allowed)
            return 0;

        float accumulatedProb = 0;
        int i = 0;
        float randomValue = (float)PSUtil.randomObj.NextDouble();
        for (; i < variants.Count; i++)
        {
            accumulatedProb += variants[i].Prob;
            if (randomValue < accumulatedProb)
                break;
        }

        if (i == variants.Count)
        {
            chosenVariant = 0;
        }
        else
        {
            chosenVariant = variants[i].Name;
        }

        return chosenVariant;
    }

    public int AssignVariant(int variant)
    {
        chosenVariant = variant;
        return variant;
    }

    /// <summary>
    /// Moves a user to a new version while changing as few users as possible. Users stay put unless
    /// their variant's share shrank, and movers go only to variants whose share grew.
    /// </summary>
    public int ReallocateVariant(Experiment oldExperiment)
    {
        bool allowed = CheckAllowed();
        if (!allowed)
            return 0;

        int oldVariant = oldExperiment.GetChosenVariant();
        List<Variant> oldVariants = oldExperiment.Variants;

        // A variant index missing from either list counts as probability 0.
        float oldVariantProb = oldVariant < oldVariants.Count ? oldVariants[oldVariant].Prob : 0;
        float currentVariantProb = oldVariant < variants.Count ? variants[oldVariant].Prob : 0;

        // If probability of current variants is not lesser than old variant ,doesn't matter which v of exp, user will always get current variant
        if (oldVariant < variants.Count && !(currentVariantProb < oldVariantProb))
        {
            chosenVariant = oldVariant;
            return chosenVariant;
        }

        // By probability of not shifting old variant, if old variant has been chosen, we should do nothing & move on
        // Else we will do a 2nd level shift
        float randomDraw = (float)PSUtil.randomObj.NextDouble();
        // This value equals the share of old users who must leave. Example: old 0.5 and new 0.3
        // gives 0.4. In this case, a draw of 0.4 or more keeps the user.
        float notShiftChance = (oldVariantProb - currentVariantProb) / oldVariantProb;
        if (randomDraw >= notShiftChance)
        {
            chosenVariant = oldVariant;
            return chosenVariant;
        }

        // Check in other variants if allocation to them is possible
        float randomFactor = (float)PSUtil.randomObj.NextDouble();

        int maxVariantLen = variants.Count > oldVariants.Count ? variants.Count : oldVariants.Count;
        float sumOfPositiveShift = 0;
        List<Dictionary<string, float>> positiveDeltas = new List<Dictionary<string, float>>();

        for (int i = 0; i < maxVariantLen; i++)
        {

            // If i > respective List counts, edge cases could be count equal to 10 & 5 or 5 & 10
            float oldVbtProb = 0;
            float currVbtProb = 0;
            if (oldVariants.Count > i)
            {
                oldVbtProb = oldVariants[i].Prob;
            }

            if (variants.Count > i)
            {
                currVbtProb = variants[i].Prob;
            }

            // To find d
            float deltaV = currVbtProb - oldVbtProb;
            if (deltaV > 0)//Track only positive delta variants
            {
                sumOfPositiveShift += deltaV;
                Dictionary<string, float> deltaDetails = new Dictionary<string, float>();
                deltaDetails.Add("v", i); // Variant number
                deltaDetails.Add("d", deltaV); // Current delta value
                positiveDeltas.Add(deltaDetails);
            }
        }

        float iVal = 0; // To count percentage for this variant out of all +d s (+d s Adding upto sumOfPositiveShift)
        bool variantAlloted = false; // Make it true, once we found which variant this user should be alloted under new v of exp
        for (int i = 0; i < positiveDeltas.Count; i++)
        {
            Dictionary<string, float> deltaDetails = positiveDeltas[i];
            // Picks a target in proportion to each variant's growth. Example: growths of 0.1 and
            // 0.3 give 25% and 75%.
            float dVal = deltaDetails["d"] / sumOfPositiveShift;
            iVal += dVal;
            if (iVal >= randomFactor)
            {
                variantAlloted = true;
                chosenVariant = (int)deltaDetails["v"];
                break;
            }
        }

        // Floating point issue - 0.65 > 0.65, by mistake
        // or
        //Floating point issue - 0.65 < 0.65, by mistake
        if (!variantAlloted)
        {
            if (positiveDeltas.Count == 0)
            {
                chosenVariant = 0; // No positive ddelta found, could be that all were -ve values, All were 0, Hence control assigned.
            }
            else
            {
                chosenVariant = (int)positiveDeltas[positiveDeltas.Count - 1]["v"];
            }

        }

        return chosenVariant;
    }

    public void TrackExperiment()
    {
        int varnt = GetChosenVariant();
        string varntStr = "control";
        switch (varnt)
        {
            case 0:
                varntStr = "control";
                break;
            case 1:
                varntStr = "var1";
                break;
            case 2:
                varntStr = "var2";
                break;
            case 3:
                varntStr = "var3";
                break;
            case 4:
                varntStr = "var4";
                break;
            case 5:
                varntStr = "var5";
                break;
            case 6:
                varntStr = "var6";
                break;
            case 7:
                varntStr = "var7";
                break;
            case 8:
                varntStr = "var8";
                break;
            default:
                varntStr = "default";
                break;

        }

        // Category --> experiment || Action - experimentName || Label - version || value - variant || dimension1 - "" || dimension2 - "" || dimension3 - "" || dimension4 - "" || custom_def - ""
        Track.TrackCounter("experiment", ExpName, version.ToString(), varntStr, "", "", "", "", "");
    }
}
