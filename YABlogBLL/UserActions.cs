/*
 * Checks a login against the stored user details and passes password updates on to UserDb.
 */
using System;
using System.Data;

using YABlog.DAL;

namespace YABlog.BLL
{
    public class UserActions
    {
        UserDb userDb = new UserDb();

        public UserActions()
        {
        }

        public bool ValidateUser(string name, string password)
        {
            DataTable tbl = userDb.GetUserDetails(name);
            try
            {
                // Column 1 of the first row must equal the given password exactly. A missing user
                // makes Rows[0] throw, and the catch turns that into false.
                if (tbl.Rows[0][1].ToString() == password)
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }

        public bool UpdateUserDetails(string name, string password)
        {
            return userDb.UpdateUserDetails(name, password);
        }
    }
}
