/*
 * Asks at the console for a latitude from -90 to 90 and returns it as invariant-culture text, so
 * 51.5 comes back as "51.5" with a dot in any culture.
 */
using System.Globalization;

namespace SunriseSunset
{
    public class ReturnLatitudeRes
    {
        public string lat;
    }

    public class ReturnLatitude
    {
        public static ReturnLatitudeRes RetLat()
        {
            double lat = ConsoleInput.ReturnNumber("Please input the latitude, from -90 (south) to 90 (north): ", -90, 90, NumberStyles.Float);

            return new ReturnLatitudeRes { lat = lat.ToString(CultureInfo.InvariantCulture) };
        }
    }
}
