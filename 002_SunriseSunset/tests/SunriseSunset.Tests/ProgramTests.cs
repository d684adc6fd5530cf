using Microsoft.Data.SqlClient;
using Xunit;

namespace SunriseSunset.Tests;

public class ProgramTests : StandInTests
{
    private static SqlConnection Open()
    {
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

        Assert.Equal(("2024", "51.5", "-0.13", "5", "0"), north);
        Assert.Equal(("2023", "-33.9", "18.4", "2", "1"), south);
    }

    [Fact]
    public async Task DownloadThenStore_KeepsTheTypedYearOnceAndShowsIt()
    {
        await FileOperations.DownloadData("2024", "51.5", "-0.13", "0", "1");
        string[] lines = File.ReadAllLines("my_file.txt");
        Assert.Equal(366, lines.Length);
        Assert.StartsWith("356*(Dec 21)*(08:0", lines[355]);

        for (int enter = 0; enter < 2; enter++)
        {
            List<List<string>> columns = Program.DataExtraction();
            using SqlConnection con = Open();
            using StreamReader lineReader = new StreamReader("my_file.txt");
            string output = Type("", () =>
            {
                Program.DataInsertion(columns, con, "2024", lineReader);
                DisplayOutput.ShowOutput(columns);
            });

            Assert.Equal(enter == 0, output.Contains("All Data Inserted"));
            Assert.Contains(" Feb 29 ", output);
            Assert.Equal(366, SqlOperations.ReturnDataCount(con, "2024"));
        }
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
        File.WriteAllText("my_file.txt", "1**(Jan 1)*(08:06)*(16:02)\n2*(Jan 2)*(08:05)***(16:03)\n");

        List<List<string>> columns = Program.DataExtraction();

        Assert.Equal(new[] { "Jan 1", "Jan 2" }, columns[0]);
        Assert.Equal(new[] { "08:06", "08:05" }, columns[1]);
        Assert.Equal(new[] { "16:02", "16:03" }, columns[2]);
    }

    [Fact]
    public void TruncateData_ClearsOnlyThatYear()
    {
        using SqlConnection con = Open();
        foreach (string year in new[] { "2020", "2021" })
        {
            Type("", () => Program.DataInsertion([["Jan 1", "Jan 2"], ["08:06", "08:05"], ["16:02", "16:03"]], con, year, StreamReader.Null));
        }

        SqlOperations.TruncateData(con, "2020");

        Assert.False(SqlOperations.CheckYear("2020", con));
        Assert.Equal(2, SqlOperations.ReturnDataCount(con, "2021"));
    }
}
