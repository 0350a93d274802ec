// Stand-in for JsonFx.Json (JsonFx 1.x as shipped for Unity): JsonReader, JsonWriter,
// JsonReaderSettings and JsonIgnore. The work is handed on to Newtonsoft.Json under JsonFx's rules:
// public properties that have a setter (private ones too) and public fields are written and read,
// getter-only properties and [JsonIgnore] members are left out, enums go by name (read from names
// or numbers), Dictionary<string,T> is an object, and members missing from the text are ignored.
using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace JsonFx.Json
{
	/// <summary>Leaves a member out of JSON text. The game also puts it on an enum, so any target is allowed.</summary>
	[AttributeUsage(AttributeTargets.All)]
	public class JsonIgnoreAttribute : Attribute { }

	public class JsonReaderSettings { }

	public class JsonReader
	{
		readonly string input;

		public JsonReader(string input, JsonReaderSettings settings)
		{
			this.input = input;
		}

		public T Deserialize<T>() { return Deserialize<T>(input); }

		/// <summary>Malformed text throws; empty text gives default(T).</summary>
		public static T Deserialize<T>(string value)
		{
			if (value == null) throw new ArgumentNullException("value");
			using (JsonTextReader reader = new JsonTextReader(new StringReader(value)))
				return JsonFxRules.Serializer.Deserialize<T>(reader);
		}
	}

	public class JsonWriter
	{
		public static string Serialize(object value)
		{
			using (StringWriter text = new StringWriter(System.Globalization.CultureInfo.InvariantCulture))
			{
				JsonFxRules.Serializer.Serialize(text, value);
				return text.ToString();
			}
		}
	}

	static class JsonFxRules
	{
		internal static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
		{
			ContractResolver = new Resolver(),
			Converters = { new StringEnumConverter() },
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
			MissingMemberHandling = MissingMemberHandling.Ignore,
			DateParseHandling = DateParseHandling.None,
			NullValueHandling = NullValueHandling.Include,
			Formatting = Formatting.None,
			Culture = System.Globalization.CultureInfo.InvariantCulture,
			CheckAdditionalContent = true,
		});

		/// <summary>JsonFx's choice of members: writable properties (any setter) and public fields, all settable by reflection.</summary>
		class Resolver : DefaultContractResolver
		{
			const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				PropertyInfo info = member as PropertyInfo;
				if (info != null)
				{
					// The declaring type's view sees a base class's private setter.
					info = info.DeclaringType.GetProperty(info.Name, Declared) ?? info;
					if (info.GetIndexParameters().Length > 0 || info.GetSetMethod(true) == null || info.GetGetMethod(true) == null)
					{
						property.Ignored = true;
						return property;
					}
					member = info;
				}
				if (member.IsDefined(typeof(JsonIgnoreAttribute), true)) property.Ignored = true;
				property.Readable = true;
				property.Writable = true;
				property.ValueProvider = new ReflectionValueProvider(member);
				return property;
			}
		}
	}
}
