/*
 * Static department operations (add, rename, delete, list) over the database through DataProvider.
 * Every public method first checks the calling assembly's full name against a ProductInformation
 * marker/expected-suffix pair, each method using a different pair, and logs and throws
 * AuthenticationException on a mismatch before any database work. Add and update reject a name
 * already present in tdept before calling their stored procedure. Delete refuses while any user
 * still references the department. The logger is the only static state.
 */
using log4net;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Security.Authentication;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.Core
{
    public static class DepartmentManager
    {
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Adds a department to the database
        /// </summary>
        /// <param name="deptName">The department name to add</param>
        public static void AddDepartment( string deptName )
        {
            // Takes the text after the last occurrence of the marker in the caller's full name and
            // requires it to equal the expected value exactly, using ordinal comparison.
            string strExecutingAssemblyName = Assembly.GetCallingAssembly().FullName;
            int executingAssemblyStringPosition = strExecutingAssemblyName.LastIndexOf(ProductInformation.BioAdmin, StringComparison.Ordinal);
            if (!ProductInformation.CallingAssemblyBioAdmin.Equals(strExecutingAssemblyName.Substring(executingAssemblyStringPosition + ProductInformation.BioAdmin.Length)))
            {
                _logger.Error("Attempt to use API from un-authorised assembly");
                throw new AuthenticationException();
            }
            // A null name is looked up as an empty string so the parameter always carries a value.
            var nameParameters = new SqlParameter[]{ new SqlParameter( "@DEPTNAME",  SqlDbType.NVarChar, 100 ) { Value = deptName ?? string.Empty } };
            // An exact name match in tdept counts as a duplicate. The check and the insert are
            // separate calls, so they are not one atomic step.
            if( DataProvider.GetDataSet( "select deptname from tdept where deptname = @DEPTNAME", nameParameters ).Tables[0].Rows.Count > 0 )
                throw new Exception( String.Format( "A department with the name '{0}' already exists", deptName ) );

			var parameters = new SqlParameter[]{ 
				new SqlParameter( "@DEPTNAME",  SqlDbType.NVarChar, 100 ) { Value = deptName }
			};

            // The insert runs only after the duplicate check passes.
            DataProvider.ExecuteNonQuery( "NET2_AddTDEPT", parameters );
        }

        /// <summary>
        /// Updates the department name
        /// </summary>
        /// <param name="deptId">The department id</param>
        /// <param name="deptName">The department name</param>
        public static void UpdateDepartment( int deptId, string deptName )
        {
            string strExecutingAssemblyName = Assembly.GetCallingAssembly().FullName;
            // Uses the ClientSite marker pair, unlike the other methods in this class.
            int executingAssemblyStringPosition = strExecutingAssemblyName.LastIndexOf(ProductInformation.ClientSite, StringComparison.Ordinal);
            if (!ProductInformation.CallingAssemblyClientSite.Equals(strExecutingAssemblyName.Substring(executingAssemblyStringPosition + ProductInformation.ClientSite.Length)))
            {
                _logger.Error("Attempt to use API from un-authorised assembly");
                throw new AuthenticationException();
            }
            var nameParameters = new SqlParameter[]{ new SqlParameter( "@DEPTNAME",  SqlDbType.NVarChar, 100 ) { Value = deptName ?? string.Empty } };
            // The duplicate check does not exclude deptId, so renaming a department to its own
            // current name also throws.
            if( DataProvider.GetDataSet( "select deptname from tdept where deptname = @DEPTNAME", nameParameters ).Tables[0].Rows.Count > 0 )
                throw new Exception( String.Format( "A department with the name '{0}' already exists", deptName ) );

			var parameters = new SqlParameter[]{ 
				new SqlParameter( "@DEPTID",  SqlDbType.Int ) { Value = deptId },
				new SqlParameter( "@DEPTNAME",  SqlDbType.NVarChar, 100 ) { Value = deptName }
			};
            // The rename runs only when no department already has the new name.
            DataProvider.ExecuteNonQuery( "NET2_UpdateTDEPT", parameters );
        }

        /// <summary>
        /// Deletes the department
        /// </summary>
        /// <param name="deptId">The department id</param>
        public static void DeleteDepartment(int deptId)
        {
            string strExecutingAssemblyName = Assembly.GetCallingAssembly().FullName;
            int executingAssemblyStringPosition = strExecutingAssemblyName.LastIndexOf(ProductInformation.CommsServer, StringComparison.Ordinal);
            if (!ProductInformation.CallingAssemblyCommsServer.Equals(strExecutingAssemblyName.Substring(executingAssemblyStringPosition + ProductInformation.CommsServer.Length)))
            {
                _logger.Error("Attempt to use API from un-authorised assembly");
                throw new AuthenticationException();
            }
            var deptId1 = new SqlParameter("@DEPTID", SqlDbType.Int) { Value = deptId };
			var parameters = new SqlParameter[]{ deptId1 };

			// Returns one row per user in the department, so a single assigned user is enough to
			// block the delete.
			var dataSet = DataProvider.GetDataSet("select tUser.DeptId FROM tUser, tdept WHERE tuser.Deptid = tdept.Deptid  AND tDept.DeptId = @DEPTID", parameters);
			if ( dataSet.Tables[0].Rows.Count >= 1 )
            {
				throw new Exception( "The department has users assigned, the department cannot be removed." );
            }

            // A SqlParameter can belong to only one parameter collection at a time, so a new one
            // is built for the delete instead of reusing deptId1.
            var deptId2 = new SqlParameter("@DEPTID", SqlDbType.Int) { Value = deptId };
			DataProvider.ExecuteNonQuery( "DELETE FROM tdept where deptid = @DEPTID", new[]{ deptId2 } );

        }

        /// <summary>
        /// Obtains a list of departments from the database
        /// </summary>
        /// <returns>The departments in XML format</returns>
        public static string ViewDepartments()
        {
            string strExecutingAssemblyName = Assembly.GetCallingAssembly().FullName;
            int executingAssemblyStringPosition = strExecutingAssemblyName.LastIndexOf(ProductInformation.Axm, StringComparison.Ordinal);
            if (!ProductInformation.CallingAssemblyAxm.Equals(strExecutingAssemblyName.Substring(executingAssemblyStringPosition + ProductInformation.Axm.Length)))
            {
                _logger.Error("Attempt to use API from un-authorised assembly");
                throw new AuthenticationException();
            }
            // Returns the XML text produced by the NET2_ViewDepartments procedure without parsing
            // it.
            return DataProvider.ObtainXmlFromDatabase("NET2_ViewDepartments");
        }
    }
}
