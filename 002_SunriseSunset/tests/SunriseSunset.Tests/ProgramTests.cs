/*
 * Runs the second program's input, storage, extraction and configuration steps through scripted
 * console input. The tests share the database and the working folder's my_file.txt, and each test
 * writes years that no other test writes.
 */
using Microsoft.Data.SqlClient;
using Xunit;

namespace SunriseSunset.Tests;

public class ProgramTests : StandInTests
{
    private static SqlConnection Open()
    {
        // These tests open the connection that ConnectSql returns before they use it.
        SqlConnection con = Program.ConnectSql();
        con.Open();
        return con;
    }

    [Fact]
    public void ReturnYearFromUser_TurnsDirectionsIntoSignsAndTheHourIntoASignFlag()
    {
        (string, string, string, string, string) north = default, south = default;
        Type("2024\n51.5 north\n0.13 west\n-5\n2023\n33.9 S\n18.4 east\n+2\n", () =>
        {
            north = new GetDataFromUser().ReturnYearFromUser();
            south = new GetDataFromUser().ReturnYearFromUser();
        });

        // "west" makes the longitude negative, and the hour -5 becomes "5" with flag "0"; "S"
        // makes the latitude negative, and "+2" gives "2" with flag "1".
        Assert.Equal(("2024", "51.5", "-0.13", "5", "0"), north);
        Assert.Equal(("2023", "-33.9", "18.4", "2", "1"), south);
    }

    [Fact]
    public void Main_StoresTheTypedYearOnceShowsItOnEachEnterAndEndsWithTheInput()
    {
        // The last, empty line is the final Enter; Main must finish within a minute.
        string output = Type("2024\n51.5 north\n0.13 west\n0\n\n", () => Assert.True(Program.Main().Wait(TimeSpan.FromMinutes(1))));

        string[] lines = File.ReadAllLines("my_file.txt");
        Assert.Equal(366, lines.Length);
        // 2024 is a leap year, so 21 December is day 356 and is found at index 355.
        Assert.StartsWith("356*(Dec 21)*(08:0", lines[355]);
        Assert.Equal(1, output.Split("All Data Inserted").Length - 1);
        // Feb 29 is printed twice, but "All Data Inserted" only once.
        Assert.Equal(2, output.Split(" Feb 29 ").Length - 1);
        using SqlConnection con = Open();
        Assert.Equal(366, SqlOperations.ReturnDataCount(con, "2024"));
    }

    [Fact]
    public void ConnectSql_ReadsTheSettingsFromConfJson()
    {
        string output = Type("", () =>
        {
            using SqlConnection con = Open();
            Assert.Contains("Initial Catalog=SunriseSunset", con.ConnectionString);
        });

        Assert.Contains("Path is:localhost", output);
        Assert.Contains("Unsed_Attribute:Information", output);
    }

    [Fact]
    public void DataExtraction_ReadsDateSunriseAndSunsetFromParentheses()
    {
        // Extra asterisks, a day name and a time without parentheses are each expected to give the
        // same three columns.
        File.WriteAllText("my_file.txt", "1**(Jan 1)*(08:06)*(16:02)\n2*(Jan 2)*(08:05)***(16:03)\n3*Fri*(Jan 3)*08:04*(16:04)\n");

        List<List<string>> columns = Program.DataExtraction();

        Assert.Equal(new[] { "Jan 1", "Jan 2", "Jan 3" }, columns[0]);
        Assert.Equal(new[] { "08:06", "08:05", "08:04" }, columns[1]);
        Assert.Equal(new[] { "16:02", "16:03", "16:04" }, columns[2]);
    }

    [Fact]
    public void TruncateData_ClearsOnlyThatYear()
    {
        using SqlConnection con = Open();
        foreach (string year in new[] { "2020", "2021" })
        {
            // The columns come filled in and the reader is empty, so each year gets two rows.
            Type("", () => Program.DataInsertion([["Jan 1", "Jan 2"], ["08:06", "08:05"], ["16:02", "16:03"]], con, year, StreamReader.Null));
        }

        SqlOperations.TruncateData(con, "2020");

        Assert.False(SqlOperations.CheckYear("2020", con));
        Assert.Equal(2, SqlOperations.ReturnDataCount(con, "2021"));
    }
}
