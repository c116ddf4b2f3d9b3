/*
 * Reads a JSON object into a dictionary keyed by DailyEngagementMetricType, and writing throws. It
 * fills a string-keyed dictionary first, then copies each entry whose key parses as an enum member
 * into a new instance of the requested type.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System;
using System.Collections;


public class DailyEngagementJsonConverter : JsonConverter
{
	public override bool CanWrite
	{
		get { return false; }
	}

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		throw new NotSupportedException();
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
		JsonSerializer serializer)
	{
		if (reader.TokenType == JsonToken.Null)
			return null;

		// The requested type must be generic, with the value type as its second argument.
		var valueType = objectType.GetGenericArguments()[1];
		var dictionaryType = typeof(Dictionary<,>).MakeGenericType(typeof(string), valueType);
		var dictionary = (IDictionary ) Activator.CreateInstance(dictionaryType);
		serializer.Populate(reader, dictionary);

		var final = (IDictionary ) Activator.CreateInstance(objectType);
		foreach (DictionaryEntry pair in dictionary)
		{
			DailyEngagementMetricType key;
			// Keys that don't parse are skipped, and numeric strings such as "2" also parse.
			if (Enum.TryParse( pair.Key.ToString(), out key))
			{
				final.Add(key, pair.Value);
			}
		}
		return final;
	}

	public override bool CanConvert(Type objectType)
	{
		return true;
	}
}
