using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using System.Web;

namespace YABlog.DAL
{
    /// <summary>
    /// Every call opens its own connection from the static connection string and closes it again
    /// before returning, so two requests can run at the same time.
    /// </summary>
    public class Functions
    {
        /// <summary>
        /// Built in the static constructor from the "conString" entry of the "Resources" global
        /// resources, so it needs an HttpContext-hosted application to initialise.
        /// </summary>
        private static string conString = null;


        //Static constructor
        static Functions()
        {
            // Initialize the static variable in this Static Constructor
            conString = HttpContext.GetGlobalResourceObject("Resources", "conString").ToString();
        }


        public static DataTable ExecuteSelectCommand(string CommandName)
        {
            SqlConnection con = new SqlConnection(conString);
            SqlCommand cmd = null;
            DataTable dt = new DataTable(); //returns datatable from database

            // Set up a command with the given SP for the connection
            cmd = con.CreateCommand();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = CommandName;

            try
            {

                con.Open();

                // Execute the command and get the response and return recordset.
                // Create the required SqlDataAdapter 
                SqlDataAdapter adapter = null;
                using (adapter = new SqlDataAdapter(cmd))
                {
                    // An empty result still returns a DataTable with its columns and zero rows,
                    // never null.
                    adapter.Fill(dt);

                }

                // Close the database connection
                con.Close();
            }
            catch (Exception)
            {
                // Rethrows with the original stack; the finally block still closes the connection
                // first.
                throw;

            }
            finally
            {
                // Make sure the connection is not left open after a failure
                con.Close();

                // Clean the "cmd" (SqlCommand) object
                cmd.Dispose();
                cmd = null;

            }

            //Returns the result of select command.
            // This will be a DataTable
            return dt;
            
        }

        /// <summary>
        /// The caller's parameter objects are attached to this command and disposed with it, so
        /// they should not be reused in another call.
        /// </summary>
        public static DataTable ExecuteParamerizedSelectCommand(string CommandName, params SqlParameter[] param)
        {
            SqlConnection con = new SqlConnection(conString);
            SqlCommand cmd = null;
            DataTable dt = new DataTable(); //returns datatable from database

            // Set up a command with the given SP for the connection
            cmd = con.CreateCommand();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = CommandName;
            cmd.Parameters.AddRange(param);

            try
            {

                con.Open();

                // Execute the command and get the response and return recordset.
                // Create the required SqlDataAdapter 
                SqlDataAdapter adapter = null;
                using (adapter = new SqlDataAdapter(cmd))
                {
                    adapter.Fill(dt);

                }

                // Close the database connection
                con.Close();
            }
            catch (Exception)
            {
                throw;

            }
            finally
            {
                // Make sure the connection is not left open after a failure
                con.Close();

                // Clean the "cmd" (SqlCommand) object
                cmd.Dispose();
                cmd = null;

            }

            //Returns the result of select command.
            // This will be a DataTable
            return dt;

        }

        /// <summary>
        /// Returns true only when at least one row is affected; a procedure that sets NOCOUNT ON
        /// reports -1 and so yields false even on success.
        /// </summary>
        public static bool ExecuteNonQuery(string CommandName, params SqlParameter[] pars)
        {
            SqlConnection con = new SqlConnection(conString);
            SqlCommand cmd = null;
            int rowsAffected = 0;

            // Set up a command with the given SP for the connection
            cmd = con.CreateCommand();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = CommandName;
            // Add the parameter into the command object
            cmd.Parameters.AddRange(pars);

            try
            {

                con.Open();

                // Execute the command and get the number of affected rows.
                rowsAffected = cmd.ExecuteNonQuery();



                // Close the database connection
                con.Close();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Make sure the connection is not left open after a failure
                con.Close();

                // Clean the "cmd" (SqlCommand) object
                cmd.Dispose();
                cmd = null;

            }

            //Returns the result of our execution command.
            // This will be a bool
            if (rowsAffected >= 1)
            {
                //Update successful
                return true;

            }

            //Default
            return false;
        }

    }
}
