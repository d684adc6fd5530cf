// Stand-in for the two sunrise download services, which cannot be reached here: api.sunrisesunset.io's
// download.php (part 001) and sunrise-sunset.org's download form (part 002). It computes each day of the
// year with the NOAA sunrise equation and answers in the forms the programs read.
// Start: dotnet run [-- http://127.0.0.1:5080]; the programs reach it through SUNRISE_BASE_URL.
using System.Diagnostics;
using System.Globalization;

namespace SunriseWebStub;

public static class SunriseWeb
{
    public static void Main(string[] args) => Start(args.FirstOrDefault() ?? "http://127.0.0.1:5080").WaitForShutdown();

    public static WebApplication Start(string url)
    {
        WebApplication app = WebApplication.Create();
        app.Urls.Add(url);

        // The year's table as sun-and-moon/MONTH/{year}-month.csv in a 7z archive: 9 header lines, then a line a day
        app.MapGet("/download.php", (int file, double lat, double lng, string timezone) =>
        {
            double zone = double.Parse(timezone[3..].Replace(' ', '+'), CultureInfo.InvariantCulture);
            string folder = Directory.CreateTempSubdirectory().FullName;
            string table = Path.Combine(folder, "sun-and-moon", "MONTH");
            Directory.CreateDirectory(table);
            string[] header = ["Sunrise and sunset times", $"Latitude: {lat}", $"Longitude: {lng}", $"Time zone: UTC{zone:+0;-0}",
                $"Year: {file}", "Times are local", "Computed with the NOAA sunrise equation", "", "Day  Sunrise  Sunset  Daytime,"];
            File.WriteAllLines(Path.Combine(table, $"{file}-month.csv"), header.Concat(Days(file, lat, lng, zone,
                (day, rise, set) => $"{day:yyyy-MM-dd}  {rise:hh\\:mm\\:ss}  {set:hh\\:mm\\:ss}  {set - rise:hh\\:mm\\:ss},")));
            Process.Start(new ProcessStartInfo("7zz", "a -bso0 -bsp0 table.7z sun-and-moon") { WorkingDirectory = folder })!.WaitForExit();
            byte[] archive = File.ReadAllBytes(Path.Combine(folder, "table.7z"));
            Directory.Delete(folder, true);
            return Results.File(archive, "application/x-7z-compressed");
        });

        // A line a day: day of the year*(Mon d)*(hh:mm)*(hh:mm)
        app.MapPost("/download-sunrise-sunset-times-us-cities", async (HttpRequest request) =>
        {
            IFormCollection form = await request.ReadFormAsync();
            string Field(string name) => form["ctl00$cphMainContainer$" + name].ToString();
            double zone = double.Parse(Field("ddlTimeZone")) * (Field("hfTimeZonePositiveNegative") == "0" ? -1 : 1);
            return Results.Text(string.Join("\n", Days(int.Parse(Field("ddlYear")), double.Parse(Field("txtLatitudeData"), CultureInfo.InvariantCulture),
                double.Parse(Field("txtLongitudeData"), CultureInfo.InvariantCulture), zone,
                (day, rise, set) => $"{day.DayOfYear}*({day.ToString("MMM d", CultureInfo.InvariantCulture)})*({rise:hh\\:mm})*({set:hh\\:mm})")) + "\n");
        });

        app.Start();
        return app;
    }

    // Sunrise and sunset, as local times of day, for every day of the year
    private static IEnumerable<string> Days(int year, double latitude, double longitude, double zone, Func<DateTime, TimeSpan, TimeSpan, string> line)
    {
        const double Degree = Math.PI / 180;
        DateTime epoch = new DateTime(2000, 1, 1, 12, 0, 0).AddHours(zone); // noon of 1 January 2000 UTC, in local time
        for (DateTime day = new(year, 1, 1); day.Year == year; day = day.AddDays(1))
        {
            double noon = (day - new DateTime(2000, 1, 1)).Days + 0.0008 - longitude / 360;
            double anomaly = (357.5291 + 0.98560028 * noon) % 360;
            double center = 1.9148 * Math.Sin(anomaly * Degree) + 0.02 * Math.Sin(2 * anomaly * Degree) + 0.0003 * Math.Sin(3 * anomaly * Degree);
            double ecliptic = (anomaly + center + 282.9372) % 360;
            double transit = noon + 0.0053 * Math.Sin(anomaly * Degree) - 0.0069 * Math.Sin(2 * ecliptic * Degree);
            double declination = Math.Asin(Math.Sin(ecliptic * Degree) * Math.Sin(23.4397 * Degree));
            double cosHourAngle = (Math.Sin(-0.833 * Degree) - Math.Sin(latitude * Degree) * Math.Sin(declination)) / (Math.Cos(latitude * Degree) * Math.Cos(declination));
            double halfDay = Math.Acos(Math.Clamp(cosHourAngle, -1, 1)) / Degree / 360;
            yield return line(day, epoch.AddDays(transit - halfDay) - day, epoch.AddDays(transit + halfDay) - day);
        }
    }
}
