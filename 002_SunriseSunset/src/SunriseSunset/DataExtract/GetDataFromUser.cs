/*
 * Reads the year, latitude, longitude and time-zone hour from the console and returns them as the
 * five strings the download form takes. Latitude and longitude are typed with a direction word and
 * come out as signed decimals, positive for north and east. The time zone is split into an
 * absolute hour and a sign flag. The year is passed on as typed, and any parse failure throws.
 */
namespace SunriseSunset;

public class GetDataFromUser
{
    public (string, string, string, string, string) ReturnYearFromUser()
    {
        Console.WriteLine("please enter year in format yyyy between 1900 and 2099 with no letters");
        string currentYear = Console.ReadLine()!;
        Console.WriteLine("please enter latitude between 0.0000 and 89.99.... with south or north");
        string latitude = Console.ReadLine()!;
        string latitudeUpper = latitude.ToUpper();
        double signedLatitude = 0.0;
        // Only the full word NORTH selects the positive branch: "40.7 north" becomes "40.7 NORTH",
        // then "40.7 ", then 40.7. Text without that word, such as "40.7 N", is handled as south.
        if (latitudeUpper.Contains("NORTH"))
        {
            if (latitudeUpper.Contains("N"))
            {
                string strLatitude = latitudeUpper.Replace("NORTH", "");
                strLatitude = strLatitude.Replace("N", "");
                strLatitude = strLatitude.Replace(" ", "");
                signedLatitude = double.Parse(strLatitude);
            }
            else
            {
                string strLatitude = latitudeUpper.Replace("NORTH", "");
                strLatitude = strLatitude.Replace(" ", "");
                signedLatitude = double.Parse(strLatitude);
            }
        }
        else
        {
            // Both branches negate, so "33.9 S" strips to "33.9" and yields -33.9, and a bare
            // "12.5" yields -12.5.
            if (latitudeUpper.Contains("S"))
            {
                string strLatitude = latitudeUpper.Replace("SOUTH", "");
                strLatitude = strLatitude.Replace("S", "");
                strLatitude = strLatitude.Replace(" ", "");
                signedLatitude = 0 - double.Parse(strLatitude);
            }
            else
            {
                string strLatitude = latitudeUpper.Replace("SOUTH", "");
                strLatitude = strLatitude.Replace(" ", "");
                signedLatitude = 0 - double.Parse(strLatitude);
            }
        }
        // double.Parse and ToString both use the current culture, so the decimal separator follows
        // the machine's settings.
        latitude = signedLatitude.ToString();
        Console.WriteLine("please enter longitude between 0.0000 and 179.99.... with east or west");
        string longitude = Console.ReadLine()!;
        string longitudeUpper = longitude.ToUpper();
        double signedLongitude = 0.0;
        if (longitudeUpper.Contains("EAST"))
        {
            if (longitudeUpper.Contains("E"))
            {
                string strLongitude = longitudeUpper.Replace("EAST", "");
                strLongitude = strLongitude.Replace("E", "");
                strLongitude = strLongitude.Replace(" ", "");
                signedLongitude = double.Parse(strLongitude);
            }
            else
            {
                string strLongitude = longitudeUpper.Replace("EAST", "");
                strLongitude = strLongitude.Replace(" ", "");
                signedLongitude = double.Parse(strLongitude);
            }

        }
        else
        {
            // Same rule as for latitude: without the word EAST the value is treated as west, so
            // "74.0 W" gives -74.
            if (longitudeUpper.Contains("W"))
            {
                string strLongitude = longitudeUpper.Replace("WEST", "");
                strLongitude = strLongitude.Replace("W", "");
                strLongitude = strLongitude.Replace(" ", "");
                signedLongitude = 0 - double.Parse(strLongitude);
            }
            else
            {
                string strLongitude = longitudeUpper.Replace("WEST", "");
                strLongitude = strLongitude.Replace(" ", "");
                signedLongitude = 0 - double.Parse(strLongitude);
            }
        }
        longitude = signedLongitude.ToString();
        Console.WriteLine("please enter time zone hour between -12 and +12");
        string timeZoneHour = Console.ReadLine()!;
        // int.Parse accepts a leading "+", so "+3" works, but non-integer text throws.
        Int32 intTimeZoneHour = int.Parse(timeZoneHour);
        string sign;
        // Zero counts as non-negative, so "0" sends sign "1", while "-5" becomes sign "0" and hour
        // "5".
        if (intTimeZoneHour >= 0)
        {
            sign = "1";
        }
        else
        {
            sign = "0";
        }
        timeZoneHour = Math.Abs(intTimeZoneHour).ToString();
        return (currentYear, latitude, longitude, timeZoneHour, sign);
    }
}
