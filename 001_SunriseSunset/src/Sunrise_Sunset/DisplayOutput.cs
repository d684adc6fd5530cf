/*
 * Prints parallel string columns as a tab-separated table under a fixed header; each printed row
 * takes index i from every column.
 */
using System;
using System.Collections.Generic;

namespace SunriseSunset
{
    public class DisplayOutput
    {
        public static void ShowOutput(List<List<string>> cols)
        {
            Console.WriteLine("Day\tSunrise\t\tSunset\tDaytime");
            // The first column sets the row count.
            for(int i = 0; i < cols[0].Count; i++)
            {
                foreach(var col in cols)
                {
                    Console.Write(col[i] + "\t");
                }
                Console.WriteLine();
            }
        }
    }
}
