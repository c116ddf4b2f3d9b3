using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using UnityEngine;

/// <summary>
/// Runs an editor shell script relative to the project root and logs its stdout.
/// </summary>
public class BashScriptExecutor : MonoBehaviour
{
    private const string ASSETS_FOLDER_PATH = "/Assets";
    private const string BASH_PATH = "/bin/bash";

    /// <summary>
    /// Executing bash script directly without creating new Unity process
    /// Console commands will give the following error: "ex(-1) nub: /Applications/Unity/Hub/Editor/2019.1.5f1/Unity.app/Contents/MacOS/Unity stty: stdin isn't a terminal" 
    /// </summary>
    /// <param name="bashScript"></param>
    /// <param name="args"></param>
    public static void ExecuteProcessTerminal(string bashScript, string[] args = null)
    {
        try
        {
            var argsStr = "";

            if (args != null)
            {
                for (var i = 0; i < args.Length; i++)
                {
                    // Arguments are joined with single spaces without quoting, so an argument with
                    // spaces splits into several.
                    argsStr += args[i] + " ";
                }

                argsStr = argsStr.TrimEnd();
            }

            var projectPath = Application.dataPath;
            // Replace removes every "/Assets" occurrence in the path, not only the trailing
            // folder.
            projectPath = projectPath.Replace(ASSETS_FOLDER_PATH, "");


            var fullScriptPath = projectPath + bashScript;
            var finalPath = string.IsNullOrEmpty(argsStr) ? fullScriptPath : fullScriptPath + " " + argsStr;

            Debug.Log("============== Start Executing [" + finalPath + "] ===============");

            ProcessStartInfo processInfo;
            Process process;

            processInfo = new ProcessStartInfo(BASH_PATH);
            processInfo.UseShellExecute = false;
            processInfo.RedirectStandardError = true;
            processInfo.RedirectStandardInput = true;
            processInfo.RedirectStandardOutput = true;
            processInfo.CreateNoWindow = true;
            // The whole command is wrapped in double quotes for bash -c; a quote inside the path
            // or args breaks the command.
            processInfo.Arguments = " -c " + "\"" + finalPath + " \"";

            process = new Process();
            process.StartInfo = processInfo;
            process.Start();
            process.BeginErrorReadLine();

            // Reading stdout to the end before WaitForExit stops the child blocking on a full
            // pipe; stderr is drained asynchronously.
            string line = process.StandardOutput.ReadToEnd();

            Debug.Log(line);

            process.WaitForExit();

            Debug.Log("============== End ===============");

            Debug.Log(line);
        }
        catch (Exception e)
        {
            print(e);
        }
    }
}
