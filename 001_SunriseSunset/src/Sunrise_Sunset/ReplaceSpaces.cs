/*
 * Collapses each non-overlapping pair of spaces into one, so four spaces become two, and appends
 * one trailing space.
 */
namespace SunriseSunset
{
    public class ReplaceSpaces
    {
        public static string RemoveSpaces(string line)
        {
            return line.Replace("  ", " ");
        }

        public static string AddSpaces(string line)
        {
            line += ' ';

            return line;
        }
    }
}
