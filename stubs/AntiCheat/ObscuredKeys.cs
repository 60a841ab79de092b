// Stand-in for the anti-cheat toolkit (CodeStage.AntiCheat): random crypto keys and JSON support for the obscured types.
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	/// <summary>Per-instance random keys for the obscured types.</summary>
	internal static class ObscuredKeys
	{
		public static int NextInt() { return Random.Shared.Next(int.MinValue, int.MaxValue); }
		public static long NextLong() { return Random.Shared.NextInt64(long.MinValue, long.MaxValue); }
	}

	/// <summary>Reads and writes every obscured type as its plain value, so saves hold plain JSON numbers, bools and strings.</summary>
	public sealed class ObscuredJsonConverter : JsonConverter
	{
		private static Type PlainType(Type objectType)
		{
			Type t = Nullable.GetUnderlyingType(objectType) ?? objectType;
			if (t == typeof(ObscuredInt)) return typeof(int);
			if (t == typeof(ObscuredFloat)) return typeof(float);
			if (t == typeof(ObscuredDouble)) return typeof(double);
			if (t == typeof(ObscuredLong)) return typeof(long);
			if (t == typeof(ObscuredBool)) return typeof(bool);
			if (t == typeof(ObscuredString)) return typeof(string);
			return null;
		}

		public override bool CanConvert(Type objectType) { return PlainType(objectType) != null; }

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			switch (value)
			{
				case null: writer.WriteNull(); break;
				case ObscuredInt v: writer.WriteValue((int)v); break;
				case ObscuredFloat v: writer.WriteValue((float)v); break;
				case ObscuredDouble v: writer.WriteValue((double)v); break;
				case ObscuredLong v: writer.WriteValue((long)v); break;
				case ObscuredBool v: writer.WriteValue((bool)v); break;
				case ObscuredString v: writer.WriteValue((string)v); break;
				default: throw new JsonSerializationException("Not an obscured type: " + value.GetType());
			}
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			Type plain = PlainType(objectType);
			if (reader.TokenType == JsonToken.Null)
			{
				if (objectType == typeof(ObscuredString) || Nullable.GetUnderlyingType(objectType) != null) return null;
				return Activator.CreateInstance(objectType);
			}
			object v = Convert.ChangeType(reader.Value, plain, CultureInfo.InvariantCulture);
			switch (v)
			{
				case int i: return (ObscuredInt)i;
				case float f: return (ObscuredFloat)f;
				case double d: return (ObscuredDouble)d;
				case long l: return (ObscuredLong)l;
				case bool b: return (ObscuredBool)b;
				default: return (ObscuredString)(string)v;
			}
		}
	}
}
