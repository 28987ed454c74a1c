// Stands in for JsonFx 1.x's JsonReader: Deserialize<T> hands on to System.Text.Json, reading public fields and properties.
using System.Text.Json;
using System.Text.Json.Serialization;

namespace JsonFx.Json
{
	public class JsonReader
	{
		static readonly JsonSerializerOptions s_options = new JsonSerializerOptions
		{
			IncludeFields = true,
			Converters = { new JsonStringEnumConverter() },
		};

		/// <summary>
		/// Public fields and public read/write properties by their exact names, enums by name or number; the type needs a public
		/// parameterless constructor. Empty text gives default(T).
		/// </summary>
		public static T Deserialize<T>(string value)
		{
			if (string.IsNullOrWhiteSpace(value)) return default(T);
			return JsonSerializer.Deserialize<T>(value, s_options);
		}
	}
}
