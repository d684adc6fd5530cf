/*
 * Opens a connection to the local SunriseSunset database and hands it over already open; the
 * caller must dispose it.
 */
using System.Data.SqlClient;

namespace SunriseSunset
{
    public class SqlConnectionString
    {
        public SqlConnection ReturnConString()
        {
            SqlConnection con = new SqlConnection("Data Source=localhost;Initial Catalog=SunriseSunset;User ID=sunrise;Password=sunrise");
            con.Open();

            return con;
        }
    }
}
