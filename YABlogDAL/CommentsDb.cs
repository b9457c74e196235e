/*
 * Reads and adds comments for one entry through the Functions stored-procedure helpers, passing
 * values as named parameters.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace YABlog.DAL
{
    public class CommentsDb
    {
        public CommentsDb()
        {
        }

        public DataTable GetCommentsByEntry(int id)
        {
            SqlParameter param = new SqlParameter("@id", id);
            return Functions.ExecuteParamerizedSelectCommand("GetCommentByEntry", param);
        }

        public bool AddComment(int bid, string name, string comment)
        {
            SqlParameter param1 = new SqlParameter("@bid", bid);
            SqlParameter param2 = new SqlParameter("@name", name);
            SqlParameter param3 = new SqlParameter("@comment", comment);
            // The timestamp comes from the web server's local clock at call time, and AddComment
            // returns true only if the procedure reports at least one affected row.
            SqlParameter param4 = new SqlParameter("@date", DateTime.Now);
            return Functions.ExecuteNonQuery("AddComment", param1, param2, param3, param4);
        }
    }
}
