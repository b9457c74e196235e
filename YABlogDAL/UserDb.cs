/*
 * Looks up and updates a user's record by name through stored procedures run by Functions.
 */
using System.Data;
using System.Data.SqlClient;

namespace YABlog.DAL
{
    public class UserDb
    {
        public UserDb()
        {
        }

        public DataTable GetUserDetails(string name)
        {
            SqlParameter param = new SqlParameter("@name", name);
            return Functions.ExecuteParamerizedSelectCommand("GetUserDetails", param);
        }

        public bool UpdateUserDetails(string name, string password)
        {
            SqlParameter param1 = new SqlParameter("@name", name);
            SqlParameter param2 = new SqlParameter("@password", password);
            // The password string is passed to the procedure as given, and the result is true only
            // when at least one row was updated.
            return Functions.ExecuteNonQuery("UpdateUserDetails",param1,param2);
        }
    }
}
