/*
 * Tracks per-year state in two tables: record_log marks loaded years under the key year plus
 * "-month", and SUN_RISE_SET holds that year's rows. Checking a year also writes its log entry
 * when it is missing. Truncation calls that check, so on first use it only logs the year; rows are
 * deleted only when an entry already existed. The count query reports how many rows the year still
 * holds.
 */
using System.Data.SqlClient;

namespace SunriseSunset
{
    public class SqlOperations
    {
        public static bool CheckYear(string currYear, SqlConnection con)
        {
            string checkQuery = "IF EXISTS(SELECT recordName FROM record_log WHERE recordName = @currYear) SELECT 1 ELSE SELECT 0";

            bool checkVal;

            using SqlCommand checkCmd = new SqlCommand(checkQuery, con);
            {
                checkCmd.Parameters.AddWithValue("@currYear", currYear + "-month");
                // The query returns 1 or 0. When the entry is missing it is inserted, but false is
                // still returned, so callers learn whether the year existed before this call.
                checkVal = (int)checkCmd.ExecuteScalar() == 1;
                if (!checkVal)
                {
                    string logData = "INSERT INTO record_log VALUES (@currYear)";
                    using SqlCommand logCmd = new SqlCommand(logData, con);
                    {
                        logCmd.Parameters.AddWithValue("@currYear", currYear + "-month");
                        logCmd.ExecuteNonQuery();
                    }
                }
            }

            return checkVal;
        }

        public static void TruncateData(SqlConnection con, string currYear)
        {
            if (SqlOperations.CheckYear(currYear, con))
            {
                string truncQuery = "DELETE FROM SUN_RISE_SET WHERE year = @currYear";

                using SqlCommand truncCmd = new SqlCommand(truncQuery, con);
                {
                    truncCmd.Parameters.AddWithValue("@currYear", currYear);
                    truncCmd.ExecuteNonQuery();
                }
            }
        }

        public static int ReturnDataCount(SqlConnection con, string currYear)
        {
            // Yields 0 when the year has no rows, otherwise their count.
            string checkCountQuery = "IF EXISTS(SELECT * FROM SUN_RISE_SET WHERE year = @currYear) SELECT COUNT(*) from SUN_RISE_SET WHERE year = @currYear ELSE SELECT 0";
            int returnValue;

            using SqlCommand checkCountCmd = new SqlCommand(checkCountQuery, con);
            {
                checkCountCmd.Parameters.AddWithValue("@currYear", currYear);
                returnValue = (int)checkCountCmd.ExecuteScalar();
            }

            return returnValue;
        }
    }
}
