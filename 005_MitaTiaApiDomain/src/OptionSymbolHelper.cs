using System;
using System.Text.RegularExpressions;

namespace MitaTia.Api.Domain
{
    public static class OptionSymbolHelper
    {
        public enum PutCall { Put, Call };

        private static char[] _callMonths = new char[] { 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L' };
        private static char[] _putMonths = new char[] { 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X' };

        public static string FieldsToSymbol(string root, DateTime expiration, PutCall putOrCall, decimal strikePrice)
        {
            // The middle part is day, month letter and last year digit; calls use A..L and puts
            // M..X, so 19 June 2025 as a call gives "19F5" and the symbol "+ROOT\19F5\strike".
            string whichMonthFromFields = string.Format("{0}{1}{2}", expiration.Day, (putOrCall == PutCall.Call) ? _callMonths[expiration.Month - 1] : _putMonths[expiration.Month - 1], (expiration.Year % 10));

            return string.Format("+{0}\\{1}\\{2}", root, whichMonthFromFields, strikePrice);
        }

        public static void SymbolToFields(string symbol, DateTime now, out string root, out DateTime expiration, out PutCall putOrCall, out decimal strikePrice)
        {
            //parse the symbol:
            //must start with a '+' to be an option
            if (!symbol.StartsWith("+"))
                throw new ArgumentException("option symbol should start with +");
            // TrimStart removes every leading '+', not just the first one.
            symbol = symbol.TrimStart(new[] { '+' });

            //there are three parts, divided by '\'
            var symbolParts = symbol.Split(new[] { '\\' });
            if (symbolParts.Length != 3)
                throw new ArgumentException("option symbol should have three parts");

            //the first part is the root
            root = symbolParts[0];

            //the third part is the strike
            strikePrice = decimal.Parse(symbolParts[2]);

            //the second part encodes the expiration and whether it is a call or put
            Regex re = new Regex(@"(\d+)([A-X])(\d+)");
            //e.g. 19F5
            var match = re.Match(symbolParts[1]);
            if (!match.Success)
                throw new ArgumentException("option expiration should have the form dMy");
            var day = match.Groups[1].Value; //e.g. '19'
            var month = match.Groups[2].Value; //e.g. 'F'
            var year = match.Groups[3].Value; //e.g. '5', single digit 0..9

            //figure out what day it is on
            var dayNum = int.Parse(day);

            //figure out what decade we are in
            var yearPart = now.Year - (now.Year % 10) + int.Parse(year);
            // Only the last digit of the year is stored, so a digit below the current year's digit
            // is taken as next decade: in 2027 the digit 5 gives 2035.
            if (yearPart < now.Year) yearPart += 10; //the year encoding must be in the future

            //figure out the month
            int monthNum;
            // The regex allows only A..X, so anything above L is a put month.
            if (month[0] <= 'L') //call
            {
                monthNum = ((int)month[0]) - (int)'A' + 1;
                putOrCall = PutCall.Call;
            }
            else //put
            {
                monthNum = ((int)month[0]) - (int)'M' + 1;
                putOrCall = PutCall.Put;
            }

            //create the date for expiration
            expiration = new DateTime(yearPart, monthNum, dayNum);
        }
    }
}
