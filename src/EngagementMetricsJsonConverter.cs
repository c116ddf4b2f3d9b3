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
    /// the dictionary's enum key type. Unknown names are dropped silently, so a renamed enum member loses its
    /// saved data.
    /// </summary>
    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
            return null;
        
        // Assumes objectType is a generic dictionary; the second generic argument is the value
        // type.
        var valueType = objectType.GetGenericArguments()[1];
        var keyType = objectType.GetGenericArguments()[0];
        Type dictType = typeof(System.Collections.Generic.Dictionary<,>).MakeGenericType(new[] { typeof(string), valueType });
        IDictionary dictionary = (IDictionary)Activator.CreateInstance(dictType);
        serializer.Populate(reader, dictionary);
        IDictionary result = (IDictionary)Activator.CreateInstance(objectType);
        foreach (DictionaryEntry item in dictionary)
        {
            object enumEntry;
            try
            {
                enumEntry = Enum.Parse(keyType, item.Key.ToString());
            }
            catch (ArgumentException)
            {
                continue;
            }
            catch (OverflowException)
            {
                continue;
            }
            result.Add(enumEntry, item.Value);
        }
        return result;


    }

    public override bool CanConvert(Type objectType)
    {
        return true;
    }
}
