// Stand-in for Unity Gaming Services Core (Unity.Services.Core): initialization, which logs the options it is given.
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Unity.Services.Core
{
    public class InitializationOptions
    {
        internal Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

        public InitializationOptions SetOption(string key, object value)
        {
            Values[key] = value;
            return this;
        }
    }

    public static class UnityServices
    {
        /// <summary>
        /// Only logs the options and returns a completed task, while the real
        /// UnityServices.InitializeAsync initializes the registered services asynchronously.
        /// </summary>
        public static Task InitializeAsync(InitializationOptions options)
        {
            var values = new List<string>();
            foreach (var pair in options.Values)
            {
                values.Add(pair.Key + "=" + pair.Value);
            }

            Debug.Log("[UnityServices] InitializeAsync " + string.Join(", ", values));
            return Task.CompletedTask;
        }
    }
}

namespace Unity.Services.Core.Environments
{
    public static class EnvironmentsOptionsExtensions
    {
        public static InitializationOptions SetEnvironmentName(this InitializationOptions self, string environmentName)
        {
            return self.SetOption("com.unity.services.core.environment-name", environmentName);
        }
    }
}
