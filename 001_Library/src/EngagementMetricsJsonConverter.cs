using System;
using System.Collections;
using Newtonsoft.Json;

public class EngagementMetricsJsonConverter : JsonConverter
{
    public override bool CanWrite => false;

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Reads a dictionary whose keys arrive as strings and keeps only keys that parse as
    /// EngagementMetricType. Unknown names are dropped silently, so a renamed enum member loses its
    /// saved data.
    /// </summary>
    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
            return null;
        
        // Assumes objectType is a generic dictionary; the second generic argument is the value
        // type.
        var valueType = objectType.GetGenericArguments()[1];
        Type dictType = typeof(System.Collections.Generic.Dictionary<,>).MakeGenericType(new[] { typeof(string), valueType });
        IDictionary dictionary = (IDictionary)Activator.CreateInstance(dictType);
        serializer.Populate(reader, dictionary);
        IDictionary result = (IDictionary)Activator.CreateInstance(objectType);
        foreach (DictionaryEntry item in dictionary)
        {
            if (Enum.TryParse(item.Key.ToString(), out EngagementMetricType enumEntry))
            {
                result.Add(enumEntry, item.Value);
            }
        }
        return result;


    }

    public override bool CanConvert(Type objectType)
    {
        return true;
    }
}
