// Stand-in for the FullSerializer asset's FullSerializer.fsSerializer: objects to JSON and back by Newtonsoft.Json, set up to take
// the members FullSerializer takes and write them the way it does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace FullSerializer
{
	/// <summary>
	/// Converts objects to fsData and back. As FullSerializer does by default: public fields, fields marked
	/// [SerializeField] (of base classes too) and auto-properties with a public getter are written, [NonSerialized] ones
	/// are not; enums are written by name, DateTime in the round-trip ("o") format; a dictionary whose keys are written as
	/// strings is a JSON object, any other an array of {"Key", "Value"} objects; no type names are written. Deserializing
	/// fills the given instance (or a new one, made without its constructor when it has no parameterless one), skipping
	/// members and items whose JSON does not fit.
	/// </summary>
	public class fsSerializer
	{
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new Contracts(),
			TypeNameHandling = TypeNameHandling.None,
			DateFormatString = "o",
			Converters = { new StringEnumConverter(), new IsoDateTimeConverter { DateTimeFormat = "o" }, new PairDictionaryConverter() },
			Error = (sender, e) => e.ErrorContext.Handled = e.ErrorContext.Member != null
		};

		readonly JsonSerializer json = JsonSerializer.Create(settings);

		/// <summary>Writes the instance as the given type (null as JSON null). The real one returns an fsResult.</summary>
		public void TrySerialize(Type storageType, object instance, out fsData data)
		{
			if (instance == null)
			{
				data = new fsData(JValue.CreateNull());
				return;
			}
			using (JTokenWriter writer = new JTokenWriter())
			{
				json.Serialize(writer, instance, storageType);
				data = new fsData(writer.Token);
			}
		}

		/// <summary>
		/// Reads the data into instance (filling an existing object); JSON null gives null. When the data does not fit
		/// T at all, instance is left as it was. The real one returns an fsResult.
		/// </summary>
		public void TryDeserialize<T>(fsData data, ref T instance)
		{
			try
			{
				if (data.value.Type == JTokenType.Null)
					instance = default(T);
				else if (instance != null && !(instance is ValueType) && (data.value is JObject || data.value is JArray))
					using (JsonReader reader = data.value.CreateReader())
						json.Populate(reader, instance);
				else
					instance = (T)data.value.ToObject(typeof(T), json);
			}
			catch (JsonException)
			{
			}
		}

		/// <summary>Takes the members FullSerializer takes and makes objects as it does.</summary>
		sealed class Contracts : DefaultContractResolver
		{
			const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

			protected override List<MemberInfo> GetSerializableMembers(Type type)
			{
				List<MemberInfo> taken = new List<MemberInfo>();
				for (Type t = type; t != null; t = t.BaseType)
				{
					MemberInfo[] members = t.GetMembers(Declared);
					taken.AddRange(members.Where(m => !m.IsDefined(typeof(NonSerializedAttribute), true) && (m is FieldInfo ? Takes((FieldInfo)m) : m is PropertyInfo && Takes((PropertyInfo)m, members))));
				}
				return taken;
			}

			static bool Takes(FieldInfo field)
			{
				return !typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsDefined(typeof(CompilerGeneratedAttribute), false) &&
					(field.IsPublic || field.IsDefined(typeof(UnityEngine.SerializeField), true));
			}

			static bool Takes(PropertyInfo property, MemberInfo[] members)
			{
				string backingField = "<" + property.Name + ">k__BackingField";
				return !typeof(Delegate).IsAssignableFrom(property.PropertyType) && property.GetIndexParameters().Length == 0 &&
					property.CanRead && property.CanWrite && property.GetGetMethod(false) != null && members.Any(m => m.Name == backingField);
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				property.Readable = property.Writable = true;
				property.Ignored = false;
				return property;
			}

			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				JsonObjectContract contract = base.CreateObjectContract(objectType);
				if (!objectType.IsValueType && !objectType.IsAbstract)
				{
					ConstructorInfo constructor = objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
					contract.DefaultCreator = constructor != null ? (Func<object>)(() => constructor.Invoke(null)) : () => FormatterServices.GetUninitializedObject(objectType);
					contract.DefaultCreatorNonPublic = false;
				}
				return contract;
			}
		}

		/// <summary>Writes a dictionary whose keys FullSerializer would not write as strings as an array of {"Key", "Value"} objects.</summary>
		sealed class PairDictionaryConverter : JsonConverter
		{
			static readonly Type[] stringKeys = { typeof(string), typeof(char), typeof(DateTime), typeof(DateTimeOffset), typeof(TimeSpan), typeof(Guid) };

			static Type[] KeyValue(Type type)
			{
				Type dictionary = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IDictionary<,>) ? type :
					type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>));
				return dictionary == null ? null : dictionary.GetGenericArguments();
			}

			public override bool CanConvert(Type objectType)
			{
				Type[] keyValue = KeyValue(objectType);
				return keyValue != null && typeof(IDictionary).IsAssignableFrom(objectType) && !keyValue[0].IsEnum && !stringKeys.Contains(keyValue[0]);
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				Type[] keyValue = KeyValue(value.GetType());
				writer.WriteStartArray();
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					writer.WriteStartObject();
					writer.WritePropertyName("Key");
					serializer.Serialize(writer, entry.Key, keyValue[0]);
					writer.WritePropertyName("Value");
					serializer.Serialize(writer, entry.Value, keyValue[1]);
					writer.WriteEndObject();
				}
				writer.WriteEndArray();
			}

			/// <summary>Reads the array form, or an object whose property names are read as keys, into the existing dictionary if any.</summary>
			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				JToken token = JToken.Load(reader);
				if (token.Type == JTokenType.Null)
					return null;
				Type[] keyValue = KeyValue(objectType);
				IDictionary dictionary = (IDictionary)(existingValue ?? Activator.CreateInstance(objectType.IsInterface ? typeof(Dictionary<,>).MakeGenericType(keyValue) : objectType));
				if (token is JObject)
					foreach (JProperty entry in ((JObject)token).Properties())
						dictionary[new JValue(entry.Name).ToObject(keyValue[0], serializer)] = entry.Value.ToObject(keyValue[1], serializer);
				else
					foreach (JToken entry in (JArray)token)
						dictionary[entry["Key"].ToObject(keyValue[0], serializer)] = entry["Value"].ToObject(keyValue[1], serializer);
				return dictionary;
			}
		}
	}
}
