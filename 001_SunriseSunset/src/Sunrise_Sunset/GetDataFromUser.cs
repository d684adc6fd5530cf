/*
 * Gathers latitude, longitude and the time zone's hour, minutes and sign by calling three prompt
 * helpers in that order, and returns their fields as one tuple.
 */
namespace SunriseSunset
{
    public class GetDataFromUser
    {
        public (string latitude, string longitude, string timeZoneHour, string timeZoneMinutes, string sign) ReturnYearFromUser()
        {
            ReturnLatitudeRes lat = ReturnLatitude.RetLat();
            ReturnLongitudeRes lon = ReturnLongitude.RetLon();
            ReturnTimeZoneRes timeZone = ReturnTimeZone.RetTZ();
            return (lat.lat, lon.lon, timeZone.timeZone, timeZone.timeZoneM, timeZone.sign);
        }
    }
}
