/*
 * Wraps the category stored procedures. Each method builds named SqlParameter objects and hands
 * them to the static Functions helpers, which open and close a connection on every call, so the
 * methods share no state and need no call order.
 */
using System.Data;
using System.Data.SqlClient;

namespace YABlog.DAL
{
    public class CategoriesDb
    {
        public CategoriesDb()
        {
        }

        public DataTable GetCategories()
        {
            return Functions.ExecuteSelectCommand("GetCategories");
        }

        public int GetCategoryIdByName(string catName)
        {
            SqlParameter param = new SqlParameter("@cat", catName);
            DataTable table = Functions.ExecuteParamerizedSelectCommand("GetCategoryIdByName", param);
            // The first column of the first row is cast directly: an empty result makes Rows[0]
            // throw, and a value that is not an int makes the cast throw.
            return (int)table.Rows[0][0];
        }

        public string GetCategoryNameById(int catId)
        {
            SqlParameter param = new SqlParameter("@id", catId);
            DataTable table = Functions.ExecuteParamerizedSelectCommand("GetCategoryNameById", param);
            return (string)table.Rows[0][0];
        }

        public bool UpdateCategory(int id, string newName)
        {
            SqlParameter param1 = new SqlParameter("@id", id);
            SqlParameter param2 = new SqlParameter("@newName", newName);
            return Functions.ExecuteNonQuery("UpdateCategory", param1, param2);
        }

        public bool AddCategory(string name)
        {
            SqlParameter param = new SqlParameter("@name", name);
            return Functions.ExecuteNonQuery("AddCategory", param);
        }
    }
}
