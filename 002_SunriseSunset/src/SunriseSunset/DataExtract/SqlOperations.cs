/*
 * Calls two stored procedures, CheckCount and TruncateTable, each taking the year as @year, on a
 * connection the caller has already opened. CheckYear is true only when CheckCount yields a
 * positive int.
 */
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;

namespace SunriseSunset;

public class SqlOperations
{
    public static bool CheckYear(string currYear, SqlConnection con)
    {
        return ReturnDataCount(con, currYear) > 0;
    }

    public static void TruncateData(SqlConnection con, string currYear)
    {
        SqlCommand dataTruncateCommand;
        dataTruncateCommand = new SqlCommand("TruncateTable", con);
        dataTruncateCommand.Parameters.Add(new SqlParameter("@year", currYear));
        dataTruncateCommand.CommandType = System.Data.CommandType.StoredProcedure;
        dataTruncateCommand.ExecuteNonQuery();
    }
    public static int ReturnDataCount(SqlConnection con, string currYear)
    {
        SqlCommand dataCountCommand;
        dataCountCommand = new SqlCommand("CheckCount", con);
        dataCountCommand.Parameters.Add(new SqlParameter("@year", currYear));
        dataCountCommand.CommandType = System.Data.CommandType.StoredProcedure;
        var res = dataCountCommand.ExecuteScalar();
        // ExecuteScalar returns the first column of the first row. Anything not boxed as an int,
        // including null when there are no rows, maps to -1, which CheckYear reads as no data.
        if (res is int count)
        {
            return count;
        }
        return -1;
    }
}
