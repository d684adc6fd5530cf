/*
 * Reads the location and year from the user and downloads the yearly table once. Each loop pass
 * then parses the saved file into date, sunrise and sunset columns, stores them in SQL Server when
 * that year has no rows yet, and prints them. Every pass reopens the file and a new connection.
 * Between passes the loop waits for a console line.
 */
using System.Data;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Configuration.Json;

namespace SunriseSunset;

class Program
{
    public static async Task Main()
    {
        string file = "my_file.txt";
        string currYear;
        string latitude;
        string longitude;
        string timeZoneHour;
        string sign;
        (currYear, latitude, longitude, timeZoneHour, sign) = new GetDataFromUser().ReturnYearFromUser();
        await FileOperations.DownloadData(currYear, latitude, longitude, timeZoneHour, sign);
        while (true)
        {
            if (FileOperations.CheckFileOnPath(file))
            {
                List<List<string>> columns = DataExtraction();
                var con = ConnectSql();
                // The connection is opened here because SqlOperations and the insert commands run
                // against it without opening it themselves.
                con.Open();
                using StreamReader lineReader = new StreamReader(file);
                DataInsertion(columns, con, currYear, lineReader);
                DisplayOutput.ShowOutput(columns);
            }

            // ReadLine returns null only when input ends, so any typed line, even an empty one,
            // runs another pass.
            if (Console.ReadLine() == null) break;
        }
    }
    public static List<List<string>> DataExtraction()
    {
        List<List<string>> columns = new List<List<string>>();
        // The lazy match captures the text inside the first pair of parentheses in a field. When
        // nothing matches, Groups[1].Value is empty and an empty string is stored.
        string pattern = @"\((.*?)\)";
        List<string> date = new List<string>();
        List<string> sunrise = new List<string>();
        List<string> sunset = new List<string>();
        string file = "my_file.txt";
        using StreamReader reader = new StreamReader(file);
        string line = reader.ReadLine()!;
        while (line != null)
        {
            Match matchFirst;
            Match matchSecond;
            Match matchThird;
            line = ReplaceSpaces.RemoveSpaces(line);
            string[] splits = line.Split("*", StringSplitOptions.RemoveEmptyEntries);
            
            // There are two row layouts. With at least five fields and an exact hh:mm fourth
            // field, the date comes from field 2's parentheses, the sunrise is field 3 itself and
            // the sunset comes from field 4. Otherwise fields 1 to 3 each supply a value in
            // parentheses. A line with fewer than four fields throws.
            if (splits.Length > 4 && Regex.IsMatch(splits[3], @"^\d{2}:\d{2}$"))
            {
                matchFirst = Regex.Match(splits[2], pattern);
                matchSecond = Regex.Match(splits[3], @"^(\d{2}:\d{2})$");
                matchThird = Regex.Match(splits[4], pattern);
            }
            else
            {
                matchFirst = Regex.Match(splits[1], pattern);
                matchSecond = Regex.Match(splits[2], pattern);
                matchThird = Regex.Match(splits[3], pattern);
            }
            // All three lists grow by one entry per line, which keeps index i aligned across them.
            date.Add(matchFirst.Groups[1].Value);
            sunrise.Add(matchSecond.Groups[1].Value);
            sunset.Add(matchThird.Groups[1].Value);
            line = reader.ReadLine()!;
        }

        columns.Add(date);
        columns.Add(sunrise);
        columns.Add(sunset);
        return columns;
    }

    /// <summary>
    /// Builds the connection string from the server, database, user_id and password keys of
    /// conf.json in the working directory, and returns the connection unopened.
    /// </summary>
    public static SqlConnection ConnectSql()
    {
        var builder = new ConfigurationBuilder()
            .SetBasePath(Directory.GetCurrentDirectory())
            .AddJsonFile("conf.json", optional: true, reloadOnChange: true);
            IConfiguration config = builder.Build();  
         
            string localPath=Path.Combine(Directory.GetCurrentDirectory(), "conf.json");  
            JSONConfigReader json =new JSONConfigReader(); // create JsonConfigReader class object  
            json.SetFilePath(localPath);  
            var jsonData = json.Read();  
            Console.WriteLine("Path is:"+jsonData["server"]);  
            Console.WriteLine("Unsed_Attribute:"+config["Logging:LogLevel:Default"]);  
            Console.WriteLine("Unsed_Attribute:"+config["Logging:LogLevel:Microsoft.AspNetCore"]); 
            
        string connectionString = @"Data Source=" + jsonData["server"] + ";Initial Catalog="+ jsonData["database"] +";User ID="+ jsonData["user_id"] +";password="+ jsonData["password"] +";Integrated Security=False;Trust Server Certificate=True;MultipleActiveResultSets=True;Application Name=EntityFramework;TrustServerCertificate=true";
        return new SqlConnection(connectionString);
    }

    public static void DataInsertion(List<List<string>> columns, SqlConnection con, string currYear, StreamReader lineReader)
    {
        int len = columns[0].Count;
        string thisYear = GettingYear.ReturnYear();
        // Rows are written only when CheckCount finds none for the year. If that year is also the
        // current one, TruncateTable runs first.
        if (!SqlOperations.CheckYear(currYear, con))
        {
            if (currYear == thisYear)
            {
                SqlOperations.TruncateData(con, currYear);
            }
            for (int i = 0; i < len; i++)
            {
                // The date text and the year are joined with a space and parsed with
                // current-culture rules. Text that cannot be parsed throws and stops the remaining
                // inserts.
                DateTime date = DateTime.Parse(columns[0][i] + " " + currYear);
                TimeSpan sunrise = TimeSpan.Parse(columns[1][i]);
                TimeSpan sunset = TimeSpan.Parse(columns[2][i]);
                // VALUES is positional, so pDarkness columns must be in date, sunrise, sunset
                // order. Each row commits on its own, with no enclosing transaction.
                using (var insertCommand = new SqlCommand("INSERT INTO pDarkness VALUES (@d,@sr,@ss)", con))
                {
                    {
                        insertCommand.Parameters.Add("@d", SqlDbType.Date).Value = date;
                        insertCommand.Parameters.Add("@sr", SqlDbType.Time).Value = sunrise;
                        insertCommand.Parameters.Add("@ss", SqlDbType.Time).Value = sunset;
                        insertCommand.ExecuteNonQuery(); // writes to database
                    }
                }
            }
            Console.WriteLine("All Data Inserted");
        }
    }
}
