/*
 * Collapses runs of '*' to a single one, and maps '*' back to spaces.
 */
namespace SunriseSunset;

public class ReplaceSpaces
{
    public static string RemoveSpaces(string line)
    {
        while (true)
        {
            string replaced = line.Replace("**", "*");
            // A line made only of asterisks stops at "**", so "****" returns "**".
            if(replaced == "*")
                replaced = line;
            if (line == replaced)
                return replaced;
            else
                line = replaced;
        }
    }
    public static string AddSpaces(string line) => line.Replace("*"," ");
}
