/*
 * Returns the current system year as text; if that year lies outside 1900–2100, the user is first
 * prompted until a year in 1900–2099 is entered.
 */
namespace SunriseSunset;

public class GettingYear
{
    public static string ReturnYear()
    {
        DateTime today = DateTime.Now;
        int year = today.Year;
        if (year < 1900 || year > 2100)
        {
            Console.WriteLine("Year out of range.");
            string answer;
            do
            {
                Console.WriteLine("please enter year in format yyyy between 1900 and 2099 with no letters");
                // Non-numeric input makes int.Parse in the loop condition throw.
                answer = Console.ReadLine()!;
            }while (int.Parse(answer) < 1900 || int.Parse(answer) > 2099);
        }
        
        return year.ToString();
    }
}
