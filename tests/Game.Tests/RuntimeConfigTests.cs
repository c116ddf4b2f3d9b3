using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

[Collection(StartedGame.Name)]
public class RuntimeConfigTests
{
    // The runtime config the game downloads ("key,value;..." under "r") sets the tuning it reads.
    [Fact]
    public void DownloadedRuntimeConfigSetsSwapPrices()
    {
        Served(() => "{\"lu\": 7, \"r\": \"swap_pricing_new,40:400\"}", () =>
        {
            RuntimeWrapper.Instance.SyncToServer("none", true);

            Assert.True(Engine.RunUntil(() => RuntimeWrapper.SwapPricing.swapPriceNewEconomy == 400, 300));
            Assert.Equal(40, RuntimeWrapper.SwapPricing.swapPriceOldEconomy);
        });
    }

    // The body runs while the server's runtime.json answers with the config json gives at each request.
    static void Served(System.Func<string> json, System.Action body)
    {
        var server = WebTransport.InProcess;
        WebTransport.InProcess = ex =>
        {
            if (!ex.url.EndsWith("/runtime.json"))
                return server(ex);
            ex.responseCode = 200;
            ex.responseBody = Encoding.UTF8.GetBytes(json());
            return true;
        };
        try
        {
            body();
        }
        finally
        {
            WebTransport.InProcess = server;
        }
    }

    // A solo series difficulty row short of a part, or score prompt timings whose third group holds one value, fall
    // back to their defaults; the runtimes read after them still load.
    [Fact]
    public void ShortRuntimeRowsFallBackToDefaultsAndLaterRuntimesStillLoad()
    {
        string runtimes = "Solo_series_difficulty,50#100:70#110#15;score_prompt_new,1#2:3#4:5;score_prompt_oc,1#2:3#4:5;swap_pricing_new,30:300";
        Served(() => "{\"lu\": 9, \"r\": \"" + runtimes + "\"}", () =>
        {
            try
            {
                RuntimeWrapper.Instance.SyncToServer("none", true);

                Assert.True(Engine.RunUntil(() => RuntimeWrapper.SwapPricing.swapPriceNewEconomy == 300, 300));
                Assert.Equal(2, RuntimeWrapper.ScorePromptsTimingsNew.buttonDelayTillMove10);
            }
            finally
            {
                runtimes = "Solo_series_difficulty,;score_prompt_new,;score_prompt_oc,;swap_pricing_new,";
                RuntimeWrapper.Instance.SyncToServer("none", true);
                Engine.RunUntil(() => RuntimeWrapper.SwapPricing.swapPriceNewEconomy == 350, 300);
            }
        });
    }
}
