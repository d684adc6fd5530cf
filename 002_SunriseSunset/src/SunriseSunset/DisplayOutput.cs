/*
 * Prints each inner list on its own line, so Program's columns appear as three lines: all dates,
 * then all sunrises, then all sunsets.
 */
namespace SunriseSunset;

public class DisplayOutput
{
    public static void ShowOutput(List<List<string>> cols)
    {
        foreach (List<string> col in cols)
        {
            foreach (var value in col)
            {
                Console.Write(" " + value + " ");
            }
            Console.WriteLine();
        }
    }
}
