namespace SunriseSunset;

public class DisplayOutput
{
    public static void ShowOutput(List<List<string>> cols)
    {
        foreach (List<string> col in cols)
        {
            foreach (var col1 in col)
            {
                Console.Write(" " + col1 + " ");
            }
            Console.WriteLine();
        }
    }
}
