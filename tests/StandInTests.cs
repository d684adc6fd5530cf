using SqlServerStub;
using SunriseWebStub;

namespace SunriseSunset.Tests;

// Both parts' tests: the stand-ins start once a test run, and input is typed at the console.
// The tests share the console, the working folder and the stand-ins, so each part keeps them in one class.
public abstract class StandInTests
{
    static StandInTests()
    {
        TdsServer.Start("schema.sql");
        SunriseWeb.Start("http://127.0.0.1:5080");
        Environment.SetEnvironmentVariable("SUNRISE_BASE_URL", "http://127.0.0.1:5080");
    }

    /// <summary>
    /// Each call replaces the shared console, so these tests must not run at once.
    /// </summary>
    protected static string Type(string input, Action run)
    {
        var output = new StringWriter();
        Console.SetIn(new StringReader(input));
        Console.SetOut(output);
        run();
        return output.ToString();
    }
}
