/*
 * Asks at the console for a longitude from -180 to 180 and returns it as invariant-culture text,
 * so -0.13 comes back as "-0.13" in any culture.
 */
using System.Globalization;

namespace SunriseSunset
{
    public class ReturnLongitudeRes
    {
        public string lon;
    }

    public class ReturnLongitude
    {
        public static ReturnLongitudeRes RetLon()
        {
            double lon = ConsoleInput.ReturnNumber("Please input the longitude, from -180 (west) to 180 (east): ", -180, 180, NumberStyles.Float);

            return new ReturnLongitudeRes { lon = lon.ToString(CultureInfo.InvariantCulture) };
        }
    }
}
