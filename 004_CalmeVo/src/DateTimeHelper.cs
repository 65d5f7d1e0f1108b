/*
 * Converts a date string to twelve digits of year, month, day, hour and minute, dropping seconds;
 * input already twelve characters long or unparsable comes back unchanged.
 */
using System;

namespace CalmeVo
{
    public static class DateTimeHelper
    {
        public static string ToMitaTia(string val)
        {
            if (val.Length == 12) return val;
            DateTime dateTime;
            if (!DateTime.TryParse(val, out dateTime)) return val;
            return String.Format("{0:0000}{1:00}{2:00}{3:00}{4:00}",
                            dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute);
        }
    }
}
