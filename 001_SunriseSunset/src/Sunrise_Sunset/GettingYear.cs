/*
 * Keeps prompting until the console input parses as a non-negative integer of any size, then
 * returns that input.
 */
using System;
using System.Numerics;

namespace SunriseSunset
{
    public class GettingYear
    {
        public static string ReturnYear()
        {
            string input;
            BigInteger year;
            
            Console.WriteLine("Please input a year that you would like to check: ");

            while (true)
            {
                input = Console.ReadLine();

                if (BigInteger.TryParse(input, out year) && year >= 0)
                {
                    break;
                }
                
                Console.WriteLine("Invalid year. Please enter a valid year that would like to check.");
            }

            // The raw text is returned, not the parsed number, so an input of "0207" comes back as
            // "0207".
            return input;
        }
    }
}
