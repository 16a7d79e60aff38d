// Stand-in for the FullSerializer asset's FullSerializer.fsData, fsJsonParser and fsJsonPrinter: JSON values, read and written by Newtonsoft.Json.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FullSerializer
{
	/// <summary>A JSON value (object, array, string, number, bool or null).</summary>
	public sealed class fsData
	{
		internal readonly JToken value;

		internal fsData(JToken value)
		{
			this.value = value;
		}
	}

	/// <summary>Reads JSON text.</summary>
	public static class fsJsonParser
	{
		/// <summary>
		/// Reads the first JSON value of the input (what follows it is ignored), keeping strings that look like dates as strings.
		/// Throws when the input is empty or not JSON, as FullSerializer's does.
		/// </summary>
		public static fsData Parse(string input)
		{
			if (string.IsNullOrEmpty(input))
				throw new Exception("No input");
			using (JsonTextReader reader = new JsonTextReader(new StringReader(input)) { DateParseHandling = DateParseHandling.None })
				return new fsData(JToken.ReadFrom(reader));
		}
	}

	/// <summary>Writes JSON text.</summary>
	public static class fsJsonPrinter
	{
		/// <summary>The data as JSON with no whitespace.</summary>
		public static string CompressedJson(fsData data)
		{
			return data.value.ToString(Formatting.None);
		}
	}
}
