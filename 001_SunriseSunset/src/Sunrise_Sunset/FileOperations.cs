/*
 * Downloads a year's archive for the given coordinates and UTC offset, with the base address taken
 * from SUNRISE_BASE_URL when set. It then unpacks the archive under results/ into a folder named
 * from latitude, longitude and offset. It can also report whether a file exists.
 */
using SevenZipExtractor;
using System.Net;

namespace SunriseSunset
{
    public class FileOperations
    {
        public static async Task DownloadData(string currentYear, string latitude, string longitude, string timeZoneHour, string sign)
        {
            using (WebClient webClient = new WebClient())
            {
                await webClient.DownloadFileTaskAsync((Environment.GetEnvironmentVariable("SUNRISE_BASE_URL") ?? "https://api.sunrisesunset.io") + "/download.php?file=" + currentYear + "&lat=" + latitude + "&lng=" + longitude + "&timezone=UTC" + timeZoneHour, "." + sign + ".7z");
            }

            // The archive path must match the download target, so both are built from the same
            // sign value.
            using (ArchiveFile archiveFile = new ArchiveFile("." + sign + ".7z"))
            {
                archiveFile.Extract("results/" + latitude + "_" + longitude + "_UTC" + timeZoneHour + "/");
            }
        }

        public static bool CheckFileOnPath(string file)
        {
            return File.Exists(file);
        }
    }
}
