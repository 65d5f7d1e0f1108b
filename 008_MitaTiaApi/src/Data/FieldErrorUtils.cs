/*
 * Converts an integer to the FieldError member with that value, or to FieldReset when none
 * matches.
 */
using System;

namespace MitaTia.Api.Data
{
	internal static class FieldErrorUtils
	{
		internal static FieldError FromInt(int nVal)
		{
			foreach (FieldError err in Enum.GetValues(typeof (FieldError)))
			{
				if ((int) err == nVal)
					return err;
			}
			return FieldError.FieldReset;
		}
	}
}
