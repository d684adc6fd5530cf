using System.Data.SqlClient;

namespace SunriseSunset
{
    internal class Program
    {
        static async Task Main()
        {
            // Get year from the user
            string currentYear = GettingYear.ReturnYear();
            // Get latitude, longitude, timezone hours and minutes, and timezone sign from user
            (string latitude, string longitude, string timeZoneHour, string timeZoneMinutes, string sign) = new GetDataFromUser().ReturnYearFromUser();

            // The archive must extract to exactly this layout under the download folder.
            string file = $"results/{latitude}_{longitude}_UTC{timeZoneHour}/sun-and-moon/MONTH/{currentYear}-month.csv";
            // Check if the file exists
            if (FileOperations.CheckFileOnPath(file) != true)
            {
                // Download if it doesn't
                await FileOperations.DownloadData(currentYear, latitude, longitude, timeZoneHour, sign);
            }

            // Create the connection and open it
            SqlConnection con = Program.ConnectSql();
            // Truncate currentYear if it exists in the table
            SqlOperations.TruncateData(con, currentYear);

            using StreamReader lineReader = new StreamReader(file);

            // Skip first 9 lines of the stream
            for (int i = 0; i < 9; i++)
            {
                // Skips header lines before the first data row.
                lineReader.ReadLine();
            }

            // Check for overtime due to existing data
            int overtime = SqlOperations.ReturnDataCount(con, currentYear);
            // Each stored row skips nine more lines. For example, 2 rows skip 18 lines after the
            // first 9.
            if (overtime != 0)
            {
                // Skip 9 more lines for each existing record
                for (int i = 0; i < (9 * overtime); i++)
                {
                    lineReader.ReadLine();
                }
            }

            // Five empty lists, one per field position of a split line.
            var columns = Program.DataExtraction();

            Program.DataInsertion(columns, con, currentYear, lineReader);
            // Display uses only the columns in memory, so the connection can close first.
            con.Close();

            // Display the output
            DisplayOutput.ShowOutput(columns);
        }

        public static List<List<string>> DataExtraction()
        {
            // Init the two-dimensional List
            List<List<string>> cols = new List<List<string>>();
            while (cols.Count < 5)
            {
                // Init the list that will be added to the main list
                cols.Add(new List<string>());
            }

            return cols;
        }

        public static SqlConnection ConnectSql()
        {
            SqlConnectionString connStr = new SqlConnectionString();

            return connStr.ReturnConString();
        }

        public static void DataInsertion(List<List<string>> columns, SqlConnection con, string currYear, StreamReader lineReader)
        {
            // Called for its side effect of logging the year. The result is ignored.
            SqlOperations.CheckYear(currYear, con);

            // Declare vars for while loop
            string[] words = null;
            Dictionary<string, string>[] dict;

            // Setup loop for reading and storing data
            while (true)
            {
                // Read the line
                string rawString = lineReader.ReadLine();
                // Check if EOF
                if (rawString == null) { break; }
                // Remove the last character of the string
                rawString = rawString.Remove(rawString.Length - 1);
                // Replace two spaces with one
                rawString = ReplaceSpaces.RemoveSpaces(rawString);
                // Add space to the end of the string
                rawString = ReplaceSpaces.AddSpaces(rawString);
                // Split string by delimiter and place into array
                words = rawString.Split(' ');

                // Adding words to the columns list
                for (int i = 0; i < words.Length; i++)
                {
                    // The trailing space makes Split end with an empty element, so 4 fields fill 5
                    // columns. More than 5 elements throws. An empty line throws at Remove.
                    columns[i].Add(words[i]);
                }
            }

            // Query data for DB insert
            string insertQuery = "INSERT INTO SUN_RISE_SET VALUES (@year, @day, @sunrise, @sunset, @daytime)";
            // Init the Dictionaries to be stored in dict
            var day = new Dictionary<string, string>();
            var yr = new Dictionary<string, string>();
            var sunrise = new Dictionary<string, string>();
            var sunset = new Dictionary<string, string>();
            var daytime = new Dictionary<string, string>();

            // Store Dictionaries inside dict array
            dict = new Dictionary<string, string>[]
            {
                day, yr, sunrise, sunset, daytime
            };

            // Read data into Dictionaries
            for (int row = 0; row < columns[0].Count; row++)
            {
                // The step equals the bound, so this runs once with col 0.
                for (int col = 0; col < dict.Length; col += dict.Length)
                {
                    // Add throws on a duplicate key, which is why the dictionaries are cleared
                    // after each row.
                    dict[col].Add("@year", currYear);
                    dict[col + 1].Add("@day", columns[col][row]);
                    dict[col + 2].Add("@sunrise", columns[col + 1][row]);
                    dict[col + 3].Add("@sunset", columns[col + 2][row]);
                    dict[col + 4].Add("@daytime", columns[col + 3][row]);
                }

                // Insert data into DB
                using SqlCommand insertCmd = new SqlCommand(insertQuery, con);
                {
                    // Parameters bind by name. The INSERT has no column list, so the table's
                    // column order must be year, day, sunrise, sunset, daytime.
                    insertCmd.Parameters.AddRange(day.Select(p => new SqlParameter(p.Key, p.Value)).ToArray());
                    insertCmd.Parameters.AddRange(yr.Select(p => new SqlParameter(p.Key, p.Value)).ToArray());
                    insertCmd.Parameters.AddRange(sunrise.Select(p => new SqlParameter(p.Key, p.Value)).ToArray());
                    insertCmd.Parameters.AddRange(sunset.Select(p => new SqlParameter(p.Key, p.Value)).ToArray());
                    insertCmd.Parameters.AddRange(daytime.Select(p => new SqlParameter(p.Key, p.Value)).ToArray());

                    insertCmd.ExecuteNonQuery();
                }

                // Clear the Dictionaries before reusing
                day.Clear();
                yr.Clear();
                sunrise.Clear();
                sunset.Clear();
                daytime.Clear();
            }
        }
    }
}
