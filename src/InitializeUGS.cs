/*
 * Initializes Unity Gaming Services on start, choosing the "staging" environment when PSUtil
 * reports a staging or dev build and "production" otherwise.
 */
using Unity.Services.Core;
using Unity.Services.Core.Environments;
using UnityEngine;

public class InitializeUGS : MonoBehaviour
{
    async void Start()
    {
        try
        {
            string environment = PSUtil.IsStagingOrDevEnvironment() ? "staging" : "production";
            var options = new InitializationOptions()
                .SetEnvironmentName(environment);

            await UnityServices.InitializeAsync(options);
        }
        catch (System.Exception)
        {
        }
    }
}
