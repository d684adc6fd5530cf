/*
 * Asks for a time zone's whole hours and then its minutes, and returns both as text with the
 * hour's sign also given apart.
 */
using System;
using System.Globalization;

namespace SunriseSunset
{
    public class ReturnTimeZoneRes
    {
        public string timeZone;
        public string timeZoneM;
        public string sign;
    }

    public class ReturnTimeZone
    {
        public static ReturnTimeZoneRes RetTZ()
        {
            // Integer style accepts a leading sign, so "+1" and "-5" parse; the minutes use None,
            // which rejects any sign.
            double hour = ConsoleInput.ReturnNumber("Please input the time zone hours with their sign, from -12 to +14: ", -12, 14, NumberStyles.Integer);
            double minutes = ConsoleInput.ReturnNumber("Please input the time zone minutes, from 0 to 59: ", 0, 59, NumberStyles.None);
            string sign = hour < 0 ? "-" : "+";

            // -5 gives sign "-" and timeZone "-5"; 0 gives sign "+" and timeZone "+0".
            return new ReturnTimeZoneRes { timeZone = sign + Math.Abs(hour), timeZoneM = minutes.ToString(), sign = sign };
        }
    }
}
