/*
 * Reads and writes the site name and subtitle through the GetMetaData and UpdateMetaData stored
 * procedures via Functions.
 */
using System.Data;
using System.Data.SqlClient;

namespace YABlog.DAL
{
    public class MetaDataDb
    {
        public MetaDataDb()
        {
        }

        public DataTable GetMetaData()
        {
            return Functions.ExecuteSelectCommand("GetMetaData");
        }

        public bool UpdateMetaData(string sitename, string subtitle)
        {
            SqlParameter param1 = new SqlParameter("@sitename", sitename);
            SqlParameter param2 = new SqlParameter("@subtitle", subtitle);
            // Returns false when the procedure reports no affected rows.
            return Functions.ExecuteNonQuery("UpdateMetaData", param1, param2);
        }
    }
}
