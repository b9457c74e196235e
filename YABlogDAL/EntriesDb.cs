/*
 * Adds, updates and lists blog entries by calling stored procedures through the static Functions
 * helpers. Reads come back as DataTable objects, and writes come back as a bool that is true when
 * at least one row was affected.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace YABlog.DAL
{
    public class EntriesDb
    {
        public EntriesDb()
        {
        }

        public bool AddEntry(int catId, string subj, string body)
        { 
            SqlParameter param1 = new SqlParameter("@catid", catId);
            SqlParameter param2 = new SqlParameter("@sub", subj);
            SqlParameter param3 = new SqlParameter("@body", body);
            // The date comes from the web server's local clock, not from the database.
            SqlParameter param4 = new SqlParameter("@date", DateTime.Now);
            return Functions.ExecuteNonQuery("AddEntry", param1, param2, param3,param4);
        }

        public bool UpdateEntry(int id, int catId, string subj, string body)
        { 
            SqlParameter param1 = new SqlParameter("@id", id);
            SqlParameter param2 = new SqlParameter("@catid", catId);
            SqlParameter param3 = new SqlParameter("@sub", subj);
            SqlParameter param4 = new SqlParameter("@body", body);
            // An update also sends the current time as @date, alongside the new category, subject
            // and body.
            SqlParameter param5 = new SqlParameter("@date", DateTime.Now);
            return Functions.ExecuteNonQuery("UpdateEntry", param1, param2, param3, param4,param5);
        }

        public DataTable GetEntryList()
        {
            return Functions.ExecuteSelectCommand("GetEntries");
        }

        public DataTable GetEntryListByCategoryId(int id)
        {
            SqlParameter param = new SqlParameter("@id", id);
            // The method returns whatever rows the procedure yields, so an id with no entries
            // gives an empty table rather than an exception.
            return Functions.ExecuteParamerizedSelectCommand("GetEntriesByCategoryId", param);
        }

        public DataTable GetEntryDetails(int id)
        {
            SqlParameter param = new SqlParameter("@id", id);
            return Functions.ExecuteParamerizedSelectCommand("GetEntryDetails", param);
        }

    }
}
