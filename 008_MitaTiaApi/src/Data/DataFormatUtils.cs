namespace MitaTia.Api.Data
{
	// static utility methods for converting to/from DataFormat <-> String
	internal static class DataFormatUtils
	{
		// convert to native bits string
		internal static string ToString(DataFormat format)
		{
			// Binary maps to the native name "MIMEDOR4"; every other value uses its enum name
			// unchanged.
			if (format == DataFormat.Binary)
				return "MIMEDOR4";
			return format.ToString();
		}

		// create format from native bits string
		internal static DataFormat FromString(string format)
		{
			// Only the "MIMEDOR4" match ignores case; other names must match the enum spelling
			// exactly. A null string throws here.
			if (format.ToUpper() == "MIMEDOR4")
				return DataFormat.Binary;
			DataFormat[] dfa = (DataFormat[])System.Enum.GetValues(typeof(DataFormat));
			foreach (DataFormat df in dfa)
			{
				if (df.ToString() == format)
					return df;
			}
			// An unmatched name gives Unknown rather than an error.
			return DataFormat.Unknown;
		}
	}
}
