/*
 * Runs the first program's console steps and SQL helpers against the shared database and working
 * folder. Each test types scripted input through Type, runs one entry point or helper, then checks
 * the console text, the files under results or the SUN_RISE_SET rows. Each test writes years that
 * no other test writes: 2024, 2023, 1990 and 1991, and 2031.
 */
using System.Data.SqlClient;
using Xunit;

namespace SunriseSunset.Tests
{
    public class ProgramTests : StandInTests
    {
        [Fact]
        public void Main_StoresAndPrintsEveryDayOfTheTypedYearOnce()
        {
            // Starts without an earlier run's results folder, so the files that are checked come
            // from this run.
            if (Directory.Exists("results"))
            {
                Directory.Delete("results", true);
            }

            var outputs = new List<string>();
            foreach (string place in new[] { "51.5\n-0.13\n+1", "40.7\n-74\n-5" })
            {
                // "abc" fails the year question and 100 fails the latitude range of -90 to 90;
                // then come the place's latitude, longitude and hour, and 0 minutes.
                // EntryPoint.Invoke runs Main once for each place.
                string output = Type("abc\n2024\n100\n" + place + "\n0\n", () => typeof(Program).Assembly.EntryPoint.Invoke(null, null));

                Assert.Contains("Invalid year", output);
                Assert.Contains("Invalid value", output);
                Assert.Contains("\n2024-02-29\t", output);
                outputs.Add(output);
            }

            // The second place gets its own table, not the first place's
            Assert.NotEqual(outputs[0], outputs[1]);

            using SqlConnection con = Program.ConnectSql();
            // Main ran twice for 2024, a leap year, yet the table holds 366 rows, one for each
            // day.
            Assert.Equal(366, SqlOperations.ReturnDataCount(con, "2024"));
            Assert.True(SqlOperations.CheckYear("2024", con));
        }

        [Fact]
        public void ReturnYear_AsksAgainUntilAWholeNumberOfZeroOrMore()
        {
            string year = null;
            // -1 is below zero, 2.5 is not whole and "next" is not a number, so "Invalid year"
            // appears three times before 2024 is taken.
            string output = Type("-1\n2.5\nnext\n2024\n", () => year = GettingYear.ReturnYear());

            Assert.Equal("2024", year);
            Assert.Equal(3, output.Split("Invalid year").Length - 1);
        }

        [Fact]
        public void ReturnYearFromUser_AsksAgainOutOfRangeAndSignsTheTimeZone()
        {
            (string, string, string, string, string) place = default;
            // 91 fails the latitude range, 181 the longitude range, 15 the hour limit of 14 and 60
            // the minute limit of 59; -5 then gives the "-" sign.
            Type("91\n-33.9\n181\n18.4\n15\n-5\n60\n30\n", () => place = new GetDataFromUser().ReturnYearFromUser());

            Assert.Equal(("-33.9", "18.4", "-5", "30", "-"), place);
        }

        [Fact]
        public async Task DownloadData_ExtractsTheYearTableIntoResults()
        {
            await FileOperations.DownloadData("2023", "51.5", "-0.13", "+0", "+");

            string[] lines = File.ReadAllLines("results/51.5_-0.13_UTC+0/sun-and-moon/MONTH/2023-month.csv");
            // Nine header lines plus 365 days, because 2023 is not a leap year; index 9 + 354 is
            // 21 December, day 355.
            Assert.Equal(9 + 365, lines.Length);
            Assert.StartsWith("2023-12-21  08:0", lines[9 + 354]);
            Assert.True(FileOperations.CheckFileOnPath("results/51.5_-0.13_UTC+0/sun-and-moon/MONTH/2023-month.csv"));
        }

        [Fact]
        public void TruncateData_ClearsOnlyALoggedYear()
        {
            using SqlConnection con = Program.ConnectSql();
            foreach (string year in new[] { "1990", "1991" })
            {
                using var insert = new SqlCommand($"INSERT INTO SUN_RISE_SET VALUES ('{year}', '{year}-01-01', '08:00', '16:00', '08:00')", con);
                insert.ExecuteNonQuery();
            }

            // After the first call the 1990 row is still there. The second call removes it, and
            // the 1991 row stays through both calls.
            SqlOperations.TruncateData(con, "1990");
            Assert.Equal(1, SqlOperations.ReturnDataCount(con, "1990"));

            SqlOperations.TruncateData(con, "1990");
            Assert.Equal(0, SqlOperations.ReturnDataCount(con, "1990"));
            Assert.Equal(1, SqlOperations.ReturnDataCount(con, "1991"));
        }

        [Fact]
        public void DataInsertion_SplitsEachLineIntoDaySunriseSunsetAndDaytime()
        {
            using SqlConnection con = Program.ConnectSql();
            var columns = Program.DataExtraction();
            // Two lines in the download's layout: day, sunrise, sunset and daytime separated by
            // two spaces, with a trailing comma.
            var lines = new StreamReader(new MemoryStream("2031-01-01  08:06:00  16:02:00  07:56:00,\n2031-01-02  08:05:00  16:03:00  07:58:00,\n"u8.ToArray()));

            Program.DataInsertion(columns, con, "2031", lines);

            Assert.Equal(new[] { "2031-01-01", "2031-01-02" }, columns[0]);
            // The fourth column holds the daytime without the trailing comma.
            Assert.Equal(new[] { "07:56:00", "07:58:00" }, columns[3]);
            Assert.Equal(2, SqlOperations.ReturnDataCount(con, "2031"));
        }

        [Fact]
        public void ShowOutput_PrintsTheHeaderThenADayALine()
        {
            string output = Type("", () => DisplayOutput.ShowOutput(new List<List<string>> { new() { "2031-01-01", "2031-01-02" }, new() { "08:06:00", "08:05:00" } }));

            // Removing "\r" lets the expected text match when WriteLine ends lines with "\r\n".
            Assert.Equal("Day\tSunrise\t\tSunset\tDaytime\n2031-01-01\t08:06:00\t\n2031-01-02\t08:05:00\t\n", output.Replace("\r", ""));
        }
    }
}
