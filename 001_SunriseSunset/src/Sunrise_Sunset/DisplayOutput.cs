using System;
using System.Collections.Generic;

namespace SunriseSunset
{
    public class DisplayOutput
    {
        public static void ShowOutput(List<List<string>> cols)
        {
            Console.WriteLine("Day\tSunrise\t\tSunset\tDaytime");
            foreach(var col in cols)
            {
                for(int i = 0; i < col.Count; i++)
                {
                    Console.Write(col[i] + "\t");
                }
                Console.WriteLine();
            }
        }
    }
}
