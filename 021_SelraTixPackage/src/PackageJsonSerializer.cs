/*
 * Converts package objects to and from indented camelCase JSON through one shared options
 * instance, with enums written by name and two custom converters for registry entries and
 * resources. RegistryConverter reads each entry into a JsonDocument and pulls out key, name, type
 * and value, choosing how to decode the value text from the parsed type; it writes non-string
 * values as comma-separated hex byte text. ResourceConverter stores a resource as just its source
 * path and, on reading, loads the file's bytes from disk.
 */
using System;
using System.Buffers;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using SelraTix.Commons;
using Microsoft.Win32;

#nullable disable

namespace SelraTix.Package
{
	public class PackageJsonSerializer : IPackageSerializer
	{
		private readonly JsonSerializerOptions _jsonSerializerOptions;

		public PackageJsonSerializer()
		{
			// Built once and reused by every call, so Serialize and Deserialize always agree on
			// naming and converters.
			_jsonSerializerOptions = new JsonSerializerOptions
			{
				PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
				WriteIndented = true
			};
			_jsonSerializerOptions.Converters.Add(new JsonStringEnumConverter());
			_jsonSerializerOptions.Converters.Add(new RegistryConverter());
			_jsonSerializerOptions.Converters.Add(new ResourceConverter());
		}

		public T Deserialize<T>(string json)
		{
			return JsonSerializer.Deserialize<T>(json, _jsonSerializerOptions);
		}

		public string Serialize<T>(T obj)
		{
			return JsonSerializer.Serialize(obj, _jsonSerializerOptions);
		}

		public string Escape(string value)
		{
			// Returns the JSON-escaped text without surrounding quotes.
			return JsonEncodedText.Encode(value).ToString();
		}
	}
	class RegistryConverter : JsonConverter<Registry>
	{
		public override Registry Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			// ParseValue consumes the whole object from the reader, so properties may appear in
			// any order and missing ones read as null.
			using var jsonDoc = JsonDocument.ParseValue(ref reader);
			var data = new Registry
			{
				Key = ReadStringProperty(jsonDoc.RootElement, "key"),
				Name = ReadStringProperty(jsonDoc.RootElement, "name"),
				Type = ReadType(jsonDoc.RootElement),
				Value = ReadValue(jsonDoc.RootElement)
			};

			return data;
		}

		public override void Write(Utf8JsonWriter writer, Registry value, JsonSerializerOptions options)
		{
			writer.WriteStartObject();
			// Key is dereferenced, so it must be non-null; Name may be null and is then written as
			// JSON null.
			writer.WriteString("key", value.Key.ToString());
			writer.WriteString("name", value.Name?.ToString());
			writer.WriteString("type", value.Type.ToString());
			// Non-string values are written in the .reg notation that ReadValue parses back.
			writer.WriteString("value", value.Value == null ? null : value.Type switch
			{
				RegistryValueKind.DWord => Convert.ToInt32(value.Value).ToString("X8"),
				RegistryValueKind.QWord => BitConverter.ToString(BitConverter.GetBytes(Convert.ToInt64(value.Value))).Replace("-", ","),
				RegistryValueKind.Binary => BitConverter.ToString((byte[])value.Value).Replace("-", ","),
				RegistryValueKind.MultiString => BitConverter.ToString(Encoding.Unicode.GetBytes(string.Join("\0", (string[])value.Value) + "\0\0")).Replace("-", ","),
				RegistryValueKind.ExpandString => BitConverter.ToString(Encoding.Unicode.GetBytes(value.Value.ToString())).Replace("-", ","),
				_ => value.Value.ToString()
			});
			writer.WriteEndObject();
		}

		private string ReadStringProperty(JsonElement jsonRootElement, string propertyName)
		{
			if (jsonRootElement.TryGetProperty(propertyName, out var elem))
			{
				return elem.GetString();
			}

			return null;
		}

		private RegistryValueKind ReadType(JsonElement jsonRootElement)
		{
			if (jsonRootElement.TryGetProperty("type", out var elem) && Enum.TryParse(elem.GetString(), out RegistryValueKind valueKind))
			{
				return valueKind;
			}

			// A missing or null type takes the default registry type, String; an unknown name stays Unknown.
			return elem.ValueKind == JsonValueKind.Undefined || elem.ValueKind == JsonValueKind.Null ? RegistryValueKind.String : RegistryValueKind.Unknown;
		}

		private object ReadValue(JsonElement jsonRootElement)
		{
			if (jsonRootElement.TryGetProperty("value", out var elem))
			{
				var type = ReadType(jsonRootElement);
				var data = elem.GetString();
				if (type == RegistryValueKind.String)
				{
					return data;
				}
				else if (type == RegistryValueKind.DWord)
				{
					// DWord text is plain hex as written with X8: 255 is stored as "000000FF" and
					// parses back to 255.
					return data.IsEmpty() ? 0L : (object)int.Parse(data, NumberStyles.HexNumber);
				}
				else if (type == RegistryValueKind.QWord)
				{
					if (data.IsEmpty())
					{
						return 0L;
					}
					else
					{
						// Line breaks, whitespace, commas and backslashes are stripped so a
						// .reg-style wrapped byte list reduces to one hex string.
						var hex = data.Replace(Environment.NewLine, string.Empty).RemoveWhitespace().Replace(",", string.Empty).Replace(@"\", string.Empty);

						// On little-endian machines the text lists the low byte first, so the
						// bytes are reversed: "01,00,00,00,00,00,00,00" parses as
						// 0x0100000000000000, its bytes print as "0000000000000001", and that
						// parses to 1, matching what Write emits for 1.
						return BitConverter.IsLittleEndian
							? long.Parse(BitConverter.ToString(BitConverter.GetBytes(long.Parse(hex, NumberStyles.HexNumber))).Replace("-", string.Empty), NumberStyles.HexNumber)
							: long.Parse(hex, NumberStyles.AllowHexSpecifier);
					}
				}
				else if (type == RegistryValueKind.Binary)
				{
					if (data.IsNotEmpty())
					{
						var hex = data.Replace(Environment.NewLine, string.Empty).RemoveWhitespace().Replace(@"\", string.Empty);

						// Commas are kept here so each pair becomes one byte: "0a,ff" gives {10,
						// 255}.
						return hex
							.Split(',')
							.Select(hex => Convert.ToByte(hex, 16))
							.ToArray();
					}
				}
				else if (type == RegistryValueKind.MultiString)
				{
					if (data.IsNotEmpty())
					{
						var hex = data.Replace(Environment.NewLine, string.Empty).RemoveWhitespace().Replace(@"\", string.Empty).Replace(",", string.Empty);
						var str = hex.FromHexString().RemoveLast();
						// Write ends the UTF-16 text with "\0\0"; splitting with
						// RemoveEmptyEntries drops empty pieces, including any left by those
						// terminators.
						return str.Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
					}
				}
				else if (type == RegistryValueKind.ExpandString)
				{
					if (data.IsNotEmpty())
					{
						var hex = data.Replace(Environment.NewLine, string.Empty).RemoveWhitespace().Replace(@"\", string.Empty).Replace(",", string.Empty);
						return hex.FromHexString();
					}
				}
			}
			// A missing value property, empty text for Binary, MultiString or ExpandString, or any
			// type not handled above yields null.
			return null;
		}
	}
	class ResourceConverter : JsonConverter<Resource>
	{
		public override Resource Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			var resource = new Resource();

			using var jsonDoc = JsonDocument.ParseValue(ref reader);
			// The resource is stored as a bare path string; its bytes are read from that path
			// during deserialization, so the file must exist then.
			resource.SourcePath = jsonDoc.RootElement.GetString();
			if (resource.SourcePath.IsNotEmpty())
			{
				resource.Bytes = File.ReadAllBytes(resource.SourcePath);
			}

			return resource;
		}

		public override void Write(Utf8JsonWriter writer, Resource value, JsonSerializerOptions options)
		{
			// Only the path is written; Bytes is not serialized and is reloaded from the path on
			// Read.
			writer.WriteStringValue(value.SourcePath);
		}
	}
}
