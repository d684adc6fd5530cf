/*
 * Sends a form POST asking the remote download page for a year of sunrise and sunset times at the
 * given coordinates and time zone. The raw response body is saved to my_file.txt in the working
 * directory, and Program later tests for that file with CheckFileOnPath.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace SunriseSunset;

public class FileOperations
{
    public static async Task DownloadData(string currentYear, string latitude, string longitude, string timeZoneHour, string sign)
    {
        string filePath = "my_file.txt";
        // SUNRISE_BASE_URL overrides the host when it is set, and the request URI, Origin and
        // Referer headers are all built from this one value.
        string baseUrl = Environment.GetEnvironmentVariable("SUNRISE_BASE_URL") ?? "https://sunrise-sunset.org";
        // __EVENTTARGET names the control whose postback the server should handle; the other
        // fields carry the values already formatted by GetDataFromUser.
        var content = new FormUrlEncodedContent(new[]
        {
            new KeyValuePair<string,string>("__EVENTTARGET", "ctl00$cphMainContainer$cmdDownload"),
            new KeyValuePair<string,string>("ctl00$cphMainContainer$txtLatitudeData", latitude),
            new KeyValuePair<string,string>("ctl00$cphMainContainer$txtLongitudeData", longitude),
            new KeyValuePair<string,string>("ctl00$cphMainContainer$ddlTimeZone", timeZoneHour),
            new KeyValuePair<string,string>("ctl00$cphMainContainer$hfTimeZonePositiveNegative", sign),
            new KeyValuePair<string,string>("ctl00$cphMainContainer$ddlYear", currentYear)
        });
        HttpRequestMessage request = new HttpRequestMessage();
        request.Method = HttpMethod.Post;
        request.RequestUri = new Uri(baseUrl + "/download-sunrise-sunset-times-us-cities");
        request.Content = content;
        request.Headers.Add("Origin", baseUrl);
        request.Headers.Add("Referer", baseUrl + "/download-sunrise-sunset-times-us-cities");
        using (var client = new HttpClient())
        using (var response = await client.SendAsync(request))
        using (var fileStream = File.Create(filePath))
        {
            await response.Content.CopyToAsync(fileStream);
        }
    }
    public static bool CheckFileOnPath(string file) => File.Exists(file);

}
