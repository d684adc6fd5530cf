namespace SunriseSunset;

public class ReplaceSpaces
{
    public static string RemoveSpaces(string line)
    {
        while (true)
        {
            string response = line.Replace("**", "*");
            if(response == "*")
                response = line;
            if (line == response)
                return response;
            else
                line = response;
        }
    }
    public static string AddSpaces(string line) => line.Replace("*"," ");
}
