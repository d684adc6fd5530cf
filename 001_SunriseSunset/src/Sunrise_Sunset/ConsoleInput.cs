using System;
using System.Globalization;

namespace SunriseSunset
{
    public class ConsoleInput
    {
        // Asks until a number from min to max is typed, as GettingYear.ReturnYear does for the year
        public static double ReturnNumber(string question, double min, double max, NumberStyles style)
        {
            double number;

            Console.WriteLine(question);

            // A value that fails to parse, or lies outside min to max (both ends allowed), asks
            // again with no limit on tries.
            while (!double.TryParse(Console.ReadLine(), style, CultureInfo.InvariantCulture, out number) || number < min || number > max)
            {
                Console.WriteLine("Invalid value. " + question);
            }

            return number;
        }
    }
}
