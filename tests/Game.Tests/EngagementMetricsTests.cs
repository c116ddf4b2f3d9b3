using System.Collections.Generic;
using Newtonsoft.Json;
using Xunit;

public class EngagementMetricsTests
{
    class Saved
    {
        [JsonConverter(typeof(DailyEngagementJsonConverter))]
        public Dictionary<DailyEngagementMetricType, int> metrics;
    }

    [Fact]
    public void SavedDailyMetricsReadBackByNameAndUnknownKeysAreSkipped()
    {
        var json = "{\"metrics\":{\"DailyWins\":3,\"DailyTurnCount\":12,\"NotAMetric\":7}}";
        var read = JsonConvert.DeserializeObject<Saved>(json).metrics;
        Assert.Equal(2, read.Count);
        Assert.Equal(3, read[DailyEngagementMetricType.DailyWins]);
        Assert.Equal(12, read[DailyEngagementMetricType.DailyTurnCount]);
    }
}
