using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuaneTec.Client.TJson;

namespace QuaneTec.Client.Object
{
	/// <summary>
	/// Writes a schema as its full field code, the name by which the service knows it. A schema
	/// is built from the service's schema entries (SchemaFactory), so it is not read back.
	/// </summary>
	public class MxObjectSchemaJsonConverter : JsonConverter
	{
		public override bool CanRead { get { return false; } }
		public override bool CanConvert(Type objectType) { return typeof(MxSchema).IsAssignableFrom(objectType); }

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			writer.WriteValue(((MxSchema)value).Code.GetFullCode());
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Writes an entry as the service's JSON, through the transformer of its type. Reading needs a
	/// schema, so it goes through the transformers too, not through this converter.
	/// </summary>
	public class MxObjectJsonConverter : JsonConverter
	{
		public override bool CanRead { get { return false; } }
		public override bool CanConvert(Type objectType) { return typeof(NotificationSetup).IsAssignableFrom(objectType); }

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			var o = (NotificationSetup)value;
			JToken jt = null;
			new NotificationSetupTransformer(o.Schema).Serialize(Scope.CreateScope(o), o, ref jt);
			(jt ?? JValue.CreateNull()).WriteTo(writer);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}
	}
}
