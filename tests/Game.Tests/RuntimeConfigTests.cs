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
        var server = WebTransport.InProcess;
        WebTransport.InProcess = ex =>
        {
            if (!ex.url.EndsWith("/runtime.json"))
                return server(ex);
            ex.responseCode = 200;
            ex.responseBody = Encoding.UTF8.GetBytes("{\"lu\": 7, \"r\": \"swap_pricing_new,40:400\"}");
            return true;
        };
        try
        {
            RuntimeWrapper.Instance.SyncToServer("none", true);

            Assert.True(Engine.RunUntil(() => RuntimeWrapper.SwapPricing.swapPriceNewEconomy == 400, 300));
            Assert.Equal(40, RuntimeWrapper.SwapPricing.swapPriceOldEconomy);
        }
        finally
        {
            WebTransport.InProcess = server;
        }
    }
}
