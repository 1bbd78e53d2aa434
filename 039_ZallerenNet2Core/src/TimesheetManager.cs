/*
 * Wraps a set of timesheet stored procedures so that each one can be called as a single static
 * method. Every public method first takes the full name of the assembly that called it and
 * compares the text after the last "Publickey=" with one embedded string. On a mismatch it logs an
 * error and throws AuthenticationException before it touches the database. When the check passes,
 * the method builds its SqlParameter array and hands it to DataProvider. View methods return the
 * XML string from ObtainXmlFromDatabase; change methods run ExecuteNonQuery and return true. The
 * only shared state is the logger and a fixed category set that the three single-entry Add methods
 * consult.
 */
using log4net;
using log4net.Config;
using Zalleren.Net2.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

namespace Zalleren.Net2.Core
{
    /// <summary>
    /// Holds no per-caller state, so methods can be called in any order; the static fields below
    /// are set once when the type is first used and are only read afterwards.
    /// </summary>
    public static class TimesheetManager
    {
        #region Class Members

        /// <summary>
        /// The logger is named after the declaring type. That makes the caller-check failures below
        /// show up under this class in the log4net configuration.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Category ids for which AddTimesheetEntryOwnRecord, AddTimesheetEntryOwnDept and
        /// AddTimesheetEntryToAll delete entries in the range instead of adding one. Besides 0 and
        /// 5, the third id is read from Resources.GetInt(20) and cast to uint, once, during type
        /// initialization. If that read throws, the type initializer fails and every later call
        /// into this class throws TypeInitializationException. A later change to the resource value
        /// is not picked up until the process restarts.
        /// </summary>
        private static readonly List<uint> workingHoursCategories = new List<uint>{ 0, 5, (uint)Resources.GetInt(20) };

        #endregion

        #region Global Category Code
        /// <summary>
        /// Returns the timesheet category list as XML produced by the TSM_VIEWTIMESHEETCATEGORIES
        /// procedure, which is called with no parameters.
        /// </summary>
        public static string ViewTimesheetCategories()
        {
            // GetCallingAssembly reports the assembly of the method that called this one, not of
            // this class, so the check below is about who invokes the API.
            string ass = Assembly.GetCallingAssembly().FullName;
            // The search is ordinal and so case-sensitive: only the exact spelling "Publickey="
            // matches. LastIndexOf picks the final occurrence, so text earlier in the name does
            // not matter.
            var last = ass.LastIndexOf("Publickey=", StringComparison.Ordinal);
            // The comparison takes everything after the marker and needs an exact, whole-string
            // match with the embedded value. For example, if the marker starts at index 80, the
            // compared text starts at 80 + 10 = 90, because "Publickey=".Length is 10. Every
            // public method repeats this block with the same literal, so a change to the accepted
            // value must be made in each copy.
            if (!("9dc437c21aa75060c84dd591a65bb1ff9a26d2883988a50d424c837eff17fa969c4fc576118b763e58" +
                    "979d2321d18b3685a1abf335a780b399094ea237c2d81560787067d95b44554de3ac45b5bf0eda20060765c8947a4" +
                    "524ca70dc846c0f95a554624cc6d17f71bc376e8b80730fc94c74746879977309d0c363e35b4dc6035782d95ea3d9a5" +
                    "73368d3b7f831ab85b9871af60ed29c48154677013cc223d665e795cb69ab2a6411ba012f6dafc2105df680194fdef5" +
                    "2308816d5023284b3fc9c053f9cf6235553bac32eb70e9067865317778cd7c3aad1ef72d3c1433501415b4be1399685" +
                    "b3814e8881f472163dc5f7bd921b1ed812f108e052fce").Equals(ass.Substring(last + "Publickey=".Length)))
            {
                // The failure is logged before the throw, so the log records the rejection even if
                // the caller swallows the exception.
                _logger.Error("Assembly does not have a valid strong name. Please recompile!");
                // Throwing here means no SqlParameter is built and no procedure runs for a
                // rejected caller.
                throw new System.Security.Authentication.AuthenticationException();
            }
            // The XML string is passed back exactly as DataProvider returns it; nothing here
            // parses or checks it.
            return DataProvider.ObtainXmlFromDatabase("TSM_VIEWTIMESHEETCATEGORIES");
        }

        /// <summary>
        /// Same caller check as ViewTimesheetCategories. It then returns the staff category list as
        /// XML from TSM_VIEWSTAFFCATEGORIES, called with no parameters.
        /// </summary>
        public static string ViewStaffCategories()
        {
            string ass = Assembly.GetCallingAssembly().FullName;
            var last = ass.LastIndexOf("Publickey=", StringComparison.Ordinal);
            if (!("9dc437c21aa75060c84dd591a65bb1ff9a26d2883988a50d424c837eff17fa969c4fc576118b763e58" +
                    "979d2321d18b3685a1abf335a780b399094ea237c2d81560787067d95b44554de3ac45b5bf0eda20060765c8947a4" +
                    "524ca70dc846c0f95a554624cc6d17f71bc376e8b80730fc94c74746879977309d0c363e35b4dc6035782d95ea3d9a5" +
                    "73368d3b7f831ab85b9871af60ed29c48154677013cc223d665e795cb69ab2a6411ba012f6dafc2105df680194fdef5" +
                    "2308816d5023284b3fc9c053f9cf6235553bac32eb70e9067865317778cd7c3aad1ef72d3c1433501415b4be1399685" +
                    "b3814e8881f472163dc5f7bd921b1ed812f108e052fce").Equals(ass.Substring(last + "Publickey=".Length)))
            {
                _logger.Error("Assembly does not have a valid strong name. Please recompile!");
                throw new System.Security.Authentication.AuthenticationException();
            }
            // No parameters are sent, so any filtering is up to the procedure.
            return DataProvider.ObtainXmlFromDatabase("TSM_VIEWSTAFFCATEGORIES");
        }

        /// <summary>
        /// Adds a timesheet category with the given description. The return value is always true
        /// once ExecuteNonQuery returns, so it carries no status from the database.
        /// </summary>
        public static bool AddTimesheetCategories(string categoryDescription)
        {
            string ass = Assembly.GetCallingAssembly().FullName;
            var last = ass.LastIndexOf("Publickey=", StringComparison.Ordinal);
            if (!("9dc437c21aa75060c84dd591a65bb1ff9a26d2883988a50d424c837eff17fa969c4fc576118b763e58" +
                    "979d2321d18b3685a1abf335a780b399094ea237c2d81560787067d95b44554de3ac45b5bf0eda20060765c8947a4" +
                    "524ca70dc846c0f95a554624cc6d17f71bc376e8b80730fc94c74746879977309d0c363e35b4dc6035782d95ea3d9a5" +
                    "73368d3b7f831ab85b9871af60ed29c48154677013cc223d665e795cb69ab2a6411ba012f6dafc2105df680194fdef5" +
                    "2308816d5023284b3fc9c053f9cf6235553bac32eb70e9067865317778cd7c3aad1ef72d3c1433501415b4be1399685" +
                    "b3814e8881f472163dc5f7bd921b1ed812f108e052fce").Equals(ass.Substring(last + "Publickey=".Length)))
            {
                _logger.Error("Assembly does not have a valid strong name. Please recompile!");
                throw new System.Security.Authentication.AuthenticationException();
            }
            // The NVarChar size is read from Resources.GetInt(14) on every call. This size is
            // shared with the other text parameters in this class, so changing that resource
            // changes all of them together.
            SqlParameter[] parameters = new[]
            {
                new SqlParameter("description", SqlDbType.NVarChar, Resources.GetInt(14)) { Value = categoryDescription }
            };

            // No row count or result is read back from the procedure.
            DataProvider.ExecuteNonQuery("TSM_ADDTIMESHEETCATEGORIES", parameters);

            // true is fixed; a failing call can only be seen as an exception from DataProvider,
            // not through this value.
            return true;
        }

        /// <summary>
        /// Sends only a description under the name "description", with no category id. Which row
        /// changes is therefore decided entirely inside TSM_UPDATETIMESHEETCATEGORIES.
        /// </summary>
        public static bool UpdateTimesheetCategories(string categoryDescription)
        {
            string ass = Assembly.GetCallingAssembly().FullName;
            var last = ass.LastIndexOf("Publickey=", StringComparison.Ordinal);
            if (!("9dc437c21aa75060c84dd591a65bb1ff9a26d2883988a50d424c837eff17fa969c4fc576118b763e58" +
                    "979d2321d18b3685a1abf335a780b399094ea237c2d81560787067d95b44554de3ac45b5bf0eda20060765c8947a4" +
                    "524ca70dc846c0f95a554624cc6d17f71bc376e8b80730fc94c74746879977309d0c363e35b4dc6035782d95ea3d9a5" +
                    "73368d3b7f831ab85b9871af60ed29c48154677013cc223d665e795cb69ab2a6411ba012f6dafc2105df680194fdef5" +
                    "2308816d5023284b3fc9c053f9cf6235553bac32eb70e9067865317778cd7c3aad1ef72d3c1433501415b4be1399685" +
                    "b3814e8881f472163dc5f7bd921b1ed812f108e052fce").Equals(ass.Substring(last + "Publickey=".Length)))
            {
                _logger.Error("Assembly does not have a valid strong name. Please recompile!");
                throw new System.Security.Authentication.AuthenticationException();
            }
            SqlParameter[] parameters = new[]
            {
                new SqlParameter("description", SqlDbType.NVarChar, Resources.GetInt(14)) { Value = categoryDescription }
            };
            // Uses the same description parameter shape as AddTimesheetCategories, so both
            // procedures must accept the same parameter name.
            DataProvider.ExecuteNonQuery("TSM_UPDATETIMESHEETCATEGORIES", parameters);

            return true;
        }

        /// <summary>
        /// Deletes the timesheet categories named in categoryIdList. The string goes to the
        /// procedure unchanged, so its format is set by TSM_DELETETIMESHEETCATEGORIES rather than
        /// here.
        /// </summary>
        public static bool DeleteTimesheetCategories(string categoryIdList)
        {
            string ass = Assembly.GetCallingAssembly().FullName;
            var last = ass.LastIndexOf("Publickey=", StringComparison.Ordinal);
            if (!("9dc437c21aa75060c84dd591a65bb1ff9a26d2883988a50d424c837eff17fa969c4fc576118b763e58" +
                    "979d2321d18b3685a1abf335a780b399094ea237c2d81560787067d95b44554de3ac45b5bf0eda20060765c8947a4" +
                    "524ca70dc846c0f95a554624cc6d17f71bc376e8b80730fc94c74746879977309d0c363e35b4dc6035782d95ea3d9a5" +
                    "73368d3b7f831ab85b9871af60ed29c48154677013cc223d665e795cb69ab2a6411ba012f6dafc2105df680194fdef5" +
                    "2308816d5023284b3fc9c053f9cf6235553bac32eb70e9067865317778cd7c3aad1ef72d3c1433501415b4be1399685" +
                    "b3814e8881f472163dc5f7bd921b1ed812f108e052fce").Equals(ass.Substring(last + "Publickey=".Length)))
            {
                _logger.Error("Assembly does not have a valid strong name. Please recompile!");
                throw new System.Security.Authentication.AuthenticationException();
            }
            // The id list is limited to the Resources.GetInt(14) size, like the description
            // parameters.
            SqlParameter[] parameters = new[]
            {
                new SqlParameter("categoryIdList", SqlDbType.NVarChar, Resources.GetInt(14)) { Value = categoryIdList }
            };

            DataProvider.ExecuteNonQuery("TSM_DELETETIMESHEETCATEGORIES", parameters);

            return true;
        }


        /// <summary>
        /// Adds staff category entries in a single call. The whole entry set travels as one string
        /// in staffCategoryEntries, and its layout is parsed by the procedure.
        /// </summary>
        public static bool AddStaffCategories(string staffCategoryEntries)
        {
            string ass = Assembly.GetCallingAssembly().FullName;
            var last = ass.LastIndexOf("Publickey=", StringComparison.Ordinal);
            if (!("9dc437c21aa75060c84dd591a65bb1ff9a26d2883988a50d424c837eff17fa969c4fc576118b763e58" +
                    "979d2321d18b3685a1abf335a780b399094ea237c2d81560787067d95b44554de3ac45b5bf0eda20060765c8947a4" +
                    "524ca70dc846c0f95a554624cc6d17f71bc376e8b80730fc94c74746879977309d0c363e35b4dc6035782d95ea3d9a5" +
                    "73368d3b7f831ab85b9871af60ed29c48154677013cc223d665e795cb69ab2a6411ba012f6dafc2105df680194fdef5" +
                    "2308816d5023284b3fc9c053f9cf6235553bac32eb70e9067865317778cd7c3aad1ef72d3c1433501415b4be1399685" +
                    "b3814e8881f472163dc5f7bd921b1ed812f108e052fce").Equals(ass.Substring(last + "Publickey=".Length)))
            {
                _logger.Error("Assembly does not have a valid strong name. Please recompile!");
                throw new System.Security.Authentication.AuthenticationException();
            }
            // Because the entries are packed into one NVarChar of size Resources.GetInt(14), that
            // size bounds how many entries one call can carry.
            SqlParameter[] parameters = new[]
            {
                new SqlParameter("staffCategoryEntries", SqlDbType.NVarChar, Resources.GetInt(14)) { Value = staffCategoryEntries }
            };
            DataProvider.ExecuteNonQuery("TSM_ADDSTAFFCATEGORIES", parameters);

            return true;
        }


        /// <summary>
        /// Updates staff category entries using the same single-string parameter as
        /// AddStaffCategories, sent to TSM_UPDATESTAFFCATEGORIES.
        /// </summary>
        public static bool UpdateStaffCategories(string staffCategoryEntries)
        {
            string ass = Assembly.GetCallingAssembly().FullName;
            var last = ass.LastIndexOf("Publickey=", StringComparison.Ordinal);
            if (!("9dc437c21aa75060c84dd591a65bb1ff9a26d2883988a50d424c837eff17fa969c4fc576118b763e58" +
                    "979d2321d18b3685a1abf335a780b399094ea237c2d81560787067d95b44554de3ac45b5bf0eda20060765c8947a4" +
                    "524ca70dc846c0f95a554624cc6d17f71bc376e8b80730fc94c74746879977309d0c363e35b4dc6035782d95ea3d9a5" +
                    "73368d3b7f831ab85b9871af60ed29c48154677013cc223d665e795cb69ab2a6411ba012f6dafc2105df680194fdef5" +
                    "2308816d5023284b3fc9c053f9cf6235553bac32eb70e9067865317778cd7c3aad1ef72d3c1433501415b4be1399685" +
                    "b3814e8881f472163dc5f7bd921b1ed812f108e052fce").Equals(ass.Substring(last + "Publickey=".Length)))
            {
                _logger.Error("Assembly does not have a valid strong name. Please recompile!");
                throw new System.Security.Authentication.AuthenticationException();
            }
            SqlParameter[] parameters = new[]
            {
                new SqlParameter("staffCategoryEntries", SqlDbType.NVarChar, Resources.GetInt(14)) { Value = staffCategoryEntries }
            };
            DataProvider.ExecuteNonQuery("TSM_UPDATESTAFFCATEGORIES", parameters);

            return true;
        }


        /// <summary>
        /// Deletes staff categories by an id list string, mirroring DeleteTimesheetCategories but
        /// sending it to TSM_DELETESTAFFCATEGORIES.
        /// </summary>
        public static bool DeleteStaffCategories(string categoryIdList)
        {
            string ass = Assembly.GetCallingAssembly().FullName;
            var last = ass.LastIndexOf("Publickey=", StringComparison.Ordinal);
            if (!("9dc437c21aa75060c84dd591a65bb1ff9a26d2883988a50d424c837eff17fa969c4fc576118b763e58" +
                    "979d2321d18b3685a1abf335a780b399094ea237c2d81560787067d95b44554de3ac45b5bf0eda20060765c8947a4" +
                    "524ca70dc846c0f95a554624cc6d17f71bc376e8b80730fc94c74746879977309d0c363e35b4dc6035782d95ea3d9a5" +
                    "73368d3b7f831ab85b9871af60ed29c48154677013cc223d665e795cb69ab2a6411ba012f6dafc2105df680194fdef5" +
                    "2308816d5023284b3fc9c053f9cf6235553bac32eb70e9067865317778cd7c3aad1ef72d3c1433501415b4be1399685" +
                    "b3814e8881f472163dc5f7bd921b1ed812f108e052fce").Equals(ass.Substring(last + "Publickey=".Length)))
            {
                _logger.Error("Assembly does not have a valid strong name. Please recompile!");
                throw new System.Security.Authentication.AuthenticationException();
            }
            SqlParameter[] parameters = new[]
            {
                new SqlParameter("categoryIdList", SqlDbType.NVarChar, Resources.GetInt(14)) { Value = categoryIdList }
            };

            DataProvider.ExecuteNonQuery("TSM_DELETESTAFFCATEGORIES", parameters);

            return true;
        }

        #endregion

        #region Global Book Code

        /// <summary>
        /// Books a category for one user over a date range, unless the category is in the
        /// working-hours set. If it is, the method clears that user's entries in the range and
        /// returns without adding anything.
        /// </summary>
        public static bool AddTimesheetEntryOwnRecord(uint categoryId, int userId, DateTime startDateTime, DateTime endDateTime, bool includeWeekends)
        {
            string ass = Assembly.GetCallingAssembly().FullName;
            var last = ass.LastIndexOf("Publickey=", StringComparison.Ordinal);
            if (!("9dc437c21aa75060c84dd591a65bb1ff9a26d2883988a50d424c837eff17fa969c4fc576118b763e58" +
                    "979d2321d18b3685a1abf335a780b399094ea237c2d81560787067d95b44554de3ac45b5bf0eda20060765c8947a4" +
                    "524ca70dc846c0f95a554624cc6d17f71bc376e8b80730fc94c74746879977309d0c363e35b4dc6035782d95ea3d9a5" +
                    "73368d3b7f831ab85b9871af60ed29c48154677013cc223d665e795cb69ab2a6411ba012f6dafc2105df680194fdef5" +
                    "2308816d5023284b3fc9c053f9cf6235553bac32eb70e9067865317778cd7c3aad1ef72d3c1433501415b4be1399685" +
                    "b3814e8881f472163dc5f7bd921b1ed812f108e052fce").Equals(ass.Substring(last + "Publickey=".Length)))
            {
                _logger.Error("Assembly does not have a valid strong name. Please recompile!");
                throw new System.Security.Authentication.AuthenticationException();
            }
            // List.Contains does a linear scan of the three ids. For example, categoryId 5 matches
            // and takes the delete branch, while categoryId 7 falls through to the add procedure,
            // assuming the resource id is not 7.
            if (workingHoursCategories.Contains(categoryId))
            {
                // The delete branch sends only the user and the two dates. includeWeekends is not
                // passed, so weekend days in the range are handled however the procedure decides.
                SqlParameter[] parameters = new[]
                {
                    new SqlParameter("userId", SqlDbType.Int) { Value = userId },
                    new SqlParameter("startDate", SqlDbType.DateTime) { Value = startDateTime },
                    new SqlParameter("endDate", SqlDbType.DateTime) { Value = endDateTime }
                };

                // TSM_DELETETIMESHEETENTRIES is also called from AddTimesheetEntryOwnDept,
                // AddTimesheetEntryToAll and DeleteTimesheetEntries, each with a different
                // parameter set. A change to that procedure's parameters affects all four callers.
                DataProvider.ExecuteNonQuery("TSM_DELETETIMESHEETENTRIES", parameters);

                return true;
            }

            // categoryId is a uint but is declared as SqlDbType.Int, so the value is converted
            // when the command runs. includeWeekEnds goes as a Bit, which lets the procedure
            // decide whether Saturday and Sunday inside the range get entries.
            SqlParameter[] paramaters = new[]
            {
                new SqlParameter("categoryId", SqlDbType.Int) { Value = categoryId },
                new SqlParameter("userId", SqlDbType.Int) { Value = userId },
                new SqlParameter("startDate", SqlDbType.DateTime) { Value = startDateTime },
                new SqlParameter("endDate", SqlDbType.DateTime) { Value = endDateTime },
                new SqlParameter("includeWeekEnds", SqlDbType.Bit) { Value = includeWeekends }
            };

            // The add path returns true as well, so callers cannot tell from the result whether an
            // add or a delete took place.
            DataProvider.ExecuteNonQuery("TSM_ADDTIMESHEETENTRYOWNRECORD", paramaters);

            return true;
        }


        /// <summary>
        /// Department form of AddTimesheetEntryOwnRecord: the same working-hours branch and the
        /// same add shape, but keyed by deptId instead of userId.
        /// </summary>
        public static bool AddTimesheetEntryOwnDept(uint categoryId, uint deptId, DateTime startDateTime, DateTime endDateTime, bool includeWeekends)
        {
            string ass = Assembly.GetCallingAssembly().FullName;
            var last = ass.LastIndexOf("Publickey=", StringComparison.Ordinal);
            if (!("9dc437c21aa75060c84dd591a65bb1ff9a26d2883988a50d424c837eff17fa969c4fc576118b763e58" +
                    "979d2321d18b3685a1abf335a780b399094ea237c2d81560787067d95b44554de3ac45b5bf0eda20060765c8947a4" +
                    "524ca70dc846c0f95a554624cc6d17f71bc376e8b80730fc94c74746879977309d0c363e35b4dc6035782d95ea3d9a5" +
                    "73368d3b7f831ab85b9871af60ed29c48154677013cc223d665e795cb69ab2a6411ba012f6dafc2105df680194fdef5" +
                    "2308816d5023284b3fc9c053f9cf6235553bac32eb70e9067865317778cd7c3aad1ef72d3c1433501415b4be1399685" +
                    "b3814e8881f472163dc5f7bd921b1ed812f108e052fce").Equals(ass.Substring(last + "Publickey=".Length)))
            {
                _logger.Error("Assembly does not have a valid strong name. Please recompile!");
                throw new System.Security.Authentication.AuthenticationException();
            }
            // Uses the same three-id category test as the per-user method. A category in the set
            // removes entries for the department's range instead of adding one.
            if (workingHoursCategories.Contains(categoryId))
            {
                // deptId takes the place of userId in the delete call, with the same startDate and
                // endDate names.
                SqlParameter[] parameters = new[]
                {
                    new SqlParameter("deptId", SqlDbType.Int) { Value = deptId },
                    new SqlParameter("startDate", SqlDbType.DateTime) { Value = startDateTime },
                    new SqlParameter("endDate", SqlDbType.DateTime) { Value = endDateTime }
                };

                DataProvider.ExecuteNonQuery("TSM_DELETETIMESHEETENTRIES", parameters);

                return true;
            }

            // Parameter order and names match the per-user add, with deptId in place of userId,
            // before they go to TSM_ADDTIMESHEETENTRYOWNDEPT.
            SqlParameter[] paramaters = new[]
            {
                new SqlParameter("categoryId", SqlDbType.Int) { Value = categoryId },
                new SqlParameter("deptId", SqlDbType.Int) { Value = deptId },
                new SqlParameter("startDate", SqlDbType.DateTime) { Value = startDateTime },
                new SqlParameter("endDate", SqlDbType.DateTime) { Value = endDateTime },
                new SqlParameter("includeWeekEnds", SqlDbType.Bit) { Value = includeWeekends }
            };
            DataProvider.ExecuteNonQuery("TSM_ADDTIMESHEETENTRYOWNDEPT", paramaters);

            return true;
        }

        /// <summary>
        /// Books a category for everyone over a date range; no user or department id is accepted.
        /// Working-hours categories again take the delete branch instead of adding.
        /// </summary>
        public static bool AddTimesheetEntryToAll(uint categoryId, DateTime startDateTime, DateTime endDateTime, bool includeWeekends)
        {
            string ass = Assembly.GetCallingAssembly().FullName;
            var last = ass.LastIndexOf("Publickey=", StringComparison.Ordinal);
            if (!("9dc437c21aa75060c84dd591a65bb1ff9a26d2883988a50d424c837eff17fa969c4fc576118b763e58" +
                    "979d2321d18b3685a1abf335a780b399094ea237c2d81560787067d95b44554de3ac45b5bf0eda20060765c8947a4" +
                    "524ca70dc846c0f95a554624cc6d17f71bc376e8b80730fc94c74746879977309d0c363e35b4dc6035782d95ea3d9a5" +
                    "73368d3b7f831ab85b9871af60ed29c48154677013cc223d665e795cb69ab2a6411ba012f6dafc2105df680194fdef5" +
                    "2308816d5023284b3fc9c053f9cf6235553bac32eb70e9067865317778cd7c3aad1ef72d3c1433501415b4be1399685" +
                    "b3814e8881f472163dc5f7bd921b1ed812f108e052fce").Equals(ass.Substring(last + "Publickey=".Length)))
            {
                _logger.Error("Assembly does not have a valid strong name. Please recompile!");
                throw new System.Security.Authentication.AuthenticationException();
            }
            // Same category test as the two methods above.
            if (workingHoursCategories.Contains(categoryId))
            {
                // No caller-supplied id reaches this delete call; deptId carries the fixed value 1
                // alongside the two dates.
                SqlParameter[] parameters = new[]
                {
                    new SqlParameter("deptId", SqlDbType.Bit) { Value = 1 },
                    new SqlParameter("startDate", SqlDbType.DateTime) { Value = startDateTime },
                    new SqlParameter("endDate", SqlDbType.DateTime) { Value = endDateTime }
                };

                DataProvider.ExecuteNonQuery("TSM_DELETETIMESHEETENTRIES", parameters);

                return true;
            }

            // Only the category, the range and the weekend flag are sent, and the scope of the
            // booking is left to TSM_ADDTIMESHEETENTRYALL.
            SqlParameter[] paramaters = new[]
            {
                new SqlParameter("categoryId", SqlDbType.Int) { Value = categoryId },
                new SqlParameter("startDate", SqlDbType.DateTime) { Value = startDateTime },
                new SqlParameter("endDate", SqlDbType.DateTime) { Value = endDateTime },
                new SqlParameter("includeWeekEnds", SqlDbType.Bit) { Value = includeWeekends }
            };
            DataProvider.ExecuteNonQuery("TSM_ADDTIMESHEETENTRYALL", paramaters);

            return true;
        }

        /// <summary>
        /// Adds many entries at once from a single delimited string. Unlike the other Add methods,
        /// there is no working-hours category test here, so every entry goes to the procedure as it
        /// is.
        /// </summary>
        public static bool AddTimesheetEntryMultiple(string delimitedEntryList)
        {
            string ass = Assembly.GetCallingAssembly().FullName;
            var last = ass.LastIndexOf("Publickey=", StringComparison.Ordinal);
            if (!("9dc437c21aa75060c84dd591a65bb1ff9a26d2883988a50d424c837eff17fa969c4fc576118b763e58" +
                    "979d2321d18b3685a1abf335a780b399094ea237c2d81560787067d95b44554de3ac45b5bf0eda20060765c8947a4" +
                    "524ca70dc846c0f95a554624cc6d17f71bc376e8b80730fc94c74746879977309d0c363e35b4dc6035782d95ea3d9a5" +
                    "73368d3b7f831ab85b9871af60ed29c48154677013cc223d665e795cb69ab2a6411ba012f6dafc2105df680194fdef5" +
                    "2308816d5023284b3fc9c053f9cf6235553bac32eb70e9067865317778cd7c3aad1ef72d3c1433501415b4be1399685" +
                    "b3814e8881f472163dc5f7bd921b1ed812f108e052fce").Equals(ass.Substring(last + "Publickey=".Length)))
            {
                _logger.Error("Assembly does not have a valid strong name. Please recompile!");
                throw new System.Security.Authentication.AuthenticationException();
            }
            // The list is sent as NText with the Resources.GetInt(14) size. Splitting the string
            // into entries happens in the procedure.
            SqlParameter[] parameters = new[]
            {
                new SqlParameter("delimitedEntries", SqlDbType.NText, Resources.GetInt(14)) { Value = delimitedEntryList }
            };
            DataProvider.ExecuteNonQuery("TSM_ADDTIMESHEETENTRYMULTIPLE", parameters);

            return true;
        }

        #endregion

        #region Local Book Code

        /// <summary>
        /// Returns timesheet detail as XML for the users in the userId string, limited to the start
        /// and end dates.
        /// </summary>
        public static string ViewTimesheetDetail(string userId, DateTime startDate, DateTime endDate)
        {
            string ass = Assembly.GetCallingAssembly().FullName;
            var last = ass.LastIndexOf("Publickey=", StringComparison.Ordinal);
            if (!("9dc437c21aa75060c84dd591a65bb1ff9a26d2883988a50d424c837eff17fa969c4fc576118b763e58" +
                    "979d2321d18b3685a1abf335a780b399094ea237c2d81560787067d95b44554de3ac45b5bf0eda20060765c8947a4" +
                    "524ca70dc846c0f95a554624cc6d17f71bc376e8b80730fc94c74746879977309d0c363e35b4dc6035782d95ea3d9a5" +
                    "73368d3b7f831ab85b9871af60ed29c48154677013cc223d665e795cb69ab2a6411ba012f6dafc2105df680194fdef5" +
                    "2308816d5023284b3fc9c053f9cf6235553bac32eb70e9067865317778cd7c3aad1ef72d3c1433501415b4be1399685" +
                    "b3814e8881f472163dc5f7bd921b1ed812f108e052fce").Equals(ass.Substring(last + "Publickey=".Length)))
            {
                _logger.Error("Assembly does not have a valid strong name. Please recompile!");
                throw new System.Security.Authentication.AuthenticationException();
            }
            // The userId string is sent under the name userIdList, with a size from
            // Resources.GetInt(66) rather than the 14 used elsewhere. The end date goes out under
            // the name "end", which must match the procedure's parameter name.
            SqlParameter[] parameters = new[]
            {
                new SqlParameter("userIdList", SqlDbType.NVarChar, Resources.GetInt(66)) { Value = userId },
                new SqlParameter("startDate", SqlDbType.DateTime) { Value = startDate },
                new SqlParameter("end", SqlDbType.DateTime) { Value = endDate }
            };

            // As with the other view methods, the XML is returned unchanged.
            return DataProvider.ObtainXmlFromDatabase("TSM_VIEWTIMESHEETDETAIL", parameters); 
        }
        

        /// <summary>
        /// Returns department summary XML for a date range and a second, separate holiday-year
        /// range. Both ranges are passed through as given, with no check of their order or overlap.
        /// </summary>
        public static string ViewTimesheetSummary(uint deptId, DateTime startDate, DateTime endDate, DateTime holYearStart, DateTime holYearEnd)
        {
            string ass = Assembly.GetCallingAssembly().FullName;
            var last = ass.LastIndexOf("Publickey=", StringComparison.Ordinal);
            if (!("9dc437c21aa75060c84dd591a65bb1ff9a26d2883988a50d424c837eff17fa969c4fc576118b763e58" +
                    "979d2321d18b3685a1abf335a780b399094ea237c2d81560787067d95b44554de3ac45b5bf0eda20060765c8947a4" +
                    "524ca70dc846c0f95a554624cc6d17f71bc376e8b80730fc94c74746879977309d0c363e35b4dc6035782d95ea3d9a5" +
                    "73368d3b7f831ab85b9871af60ed29c48154677013cc223d665e795cb69ab2a6411ba012f6dafc2105df680194fdef5" +
                    "2308816d5023284b3fc9c053f9cf6235553bac32eb70e9067865317778cd7c3aad1ef72d3c1433501415b4be1399685" +
                    "b3814e8881f472163dc5f7bd921b1ed812f108e052fce").Equals(ass.Substring(last + "Publickey=".Length)))
            {
                _logger.Error("Assembly does not have a valid strong name. Please recompile!");
                throw new System.Security.Authentication.AuthenticationException();
            }
            // All five values are required and none may be null: deptId is converted from uint to
            // Int, and the four dates travel as DateTime.
            SqlParameter[] parameters = new[]
            {
                new SqlParameter("deptId", SqlDbType.Int) { Value = deptId },
                new SqlParameter("startDate", SqlDbType.DateTime) { Value = startDate },
                new SqlParameter("endDate", SqlDbType.DateTime) { Value = endDate },
                new SqlParameter("holYearStart", SqlDbType.DateTime) { Value = holYearStart },
                new SqlParameter("holYearEnd", SqlDbType.DateTime) { Value = holYearEnd }
            };

            return DataProvider.ObtainXmlFromDatabase("TSM_VIEWTIMESHEETSUMMARY", parameters);    
        }

        /// <summary>
        /// Returns per-user timesheet settings for one year as XML. The year is passed as a plain
        /// integer under the name yearOfReference.
        /// </summary>
        public static string ViewTimesheetUsersDetail(int timesheetYear)
        {
            string ass = Assembly.GetCallingAssembly().FullName;
            var last = ass.LastIndexOf("Publickey=", StringComparison.Ordinal);
            if (!("9dc437c21aa75060c84dd591a65bb1ff9a26d2883988a50d424c837eff17fa969c4fc576118b763e58" +
                    "979d2321d18b3685a1abf335a780b399094ea237c2d81560787067d95b44554de3ac45b5bf0eda20060765c8947a4" +
                    "524ca70dc846c0f95a554624cc6d17f71bc376e8b80730fc94c74746879977309d0c363e35b4dc6035782d95ea3d9a5" +
                    "73368d3b7f831ab85b9871af60ed29c48154677013cc223d665e795cb69ab2a6411ba012f6dafc2105df680194fdef5" +
                    "2308816d5023284b3fc9c053f9cf6235553bac32eb70e9067865317778cd7c3aad1ef72d3c1433501415b4be1399685" +
                    "b3814e8881f472163dc5f7bd921b1ed812f108e052fce").Equals(ass.Substring(last + "Publickey=".Length)))
            {
                _logger.Error("Assembly does not have a valid strong name. Please recompile!");
                throw new System.Security.Authentication.AuthenticationException();
            }
            // There is a single parameter here; the trailing comma is allowed by the array
            // initializer.
            SqlParameter[] parameters = new[]
            {
                new SqlParameter("yearOfReference", SqlDbType.Int) { Value = timesheetYear },
            };

            return DataProvider.ObtainXmlFromDatabase("TSM_VIEWTIMESHEETUSERSDETAIL", parameters);    
        }

        /// <summary>
        /// Writes per-user settings for one year. All user changes travel in one string, like the
        /// staff category methods.
        /// </summary>
        public static bool UpdateTimesheetUsersDetail(int yearOfReference, string userUpdateEntries)
        {
            string ass = Assembly.GetCallingAssembly().FullName;
            var last = ass.LastIndexOf("Publickey=", StringComparison.Ordinal);
            if (!("9dc437c21aa75060c84dd591a65bb1ff9a26d2883988a50d424c837eff17fa969c4fc576118b763e58" +
                    "979d2321d18b3685a1abf335a780b399094ea237c2d81560787067d95b44554de3ac45b5bf0eda20060765c8947a4" +
                    "524ca70dc846c0f95a554624cc6d17f71bc376e8b80730fc94c74746879977309d0c363e35b4dc6035782d95ea3d9a5" +
                    "73368d3b7f831ab85b9871af60ed29c48154677013cc223d665e795cb69ab2a6411ba012f6dafc2105df680194fdef5" +
                    "2308816d5023284b3fc9c053f9cf6235553bac32eb70e9067865317778cd7c3aad1ef72d3c1433501415b4be1399685" +
                    "b3814e8881f472163dc5f7bd921b1ed812f108e052fce").Equals(ass.Substring(last + "Publickey=".Length)))
            {
                _logger.Error("Assembly does not have a valid strong name. Please recompile!");
                throw new System.Security.Authentication.AuthenticationException();
            }
            // The year goes as Int and the entries as NVarChar of size Resources.GetInt(14). That
            // size limits the number of users one call can update.
            SqlParameter[] parameters = new[]
            {
                new SqlParameter("yearOfReference", SqlDbType.Int) { Value = yearOfReference },
                new SqlParameter("userUpdateEntries", SqlDbType.NVarChar, Resources.GetInt(14)) { Value = userUpdateEntries }

            };

            DataProvider.ExecuteNonQuery("TSM_UPDATETIMESHEETUSERSDETAIL", parameters);

            return true;
        }

        /// <summary>
        /// Updates existing entries from a delimited list and records which operator made the
        /// change.
        /// </summary>
        public static bool UpdateTimesheetEntries(int operatorId, string delimitedEntryList)
        {
            string ass = Assembly.GetCallingAssembly().FullName;
            var last = ass.LastIndexOf("Publickey=", StringComparison.Ordinal);
            if (!("9dc437c21aa75060c84dd591a65bb1ff9a26d2883988a50d424c837eff17fa969c4fc576118b763e58" +
                    "979d2321d18b3685a1abf335a780b399094ea237c2d81560787067d95b44554de3ac45b5bf0eda20060765c8947a4" +
                    "524ca70dc846c0f95a554624cc6d17f71bc376e8b80730fc94c74746879977309d0c363e35b4dc6035782d95ea3d9a5" +
                    "73368d3b7f831ab85b9871af60ed29c48154677013cc223d665e795cb69ab2a6411ba012f6dafc2105df680194fdef5" +
                    "2308816d5023284b3fc9c053f9cf6235553bac32eb70e9067865317778cd7c3aad1ef72d3c1433501415b4be1399685" +
                    "b3814e8881f472163dc5f7bd921b1ed812f108e052fce").Equals(ass.Substring(last + "Publickey=".Length)))
            {
                _logger.Error("Assembly does not have a valid strong name. Please recompile!");
                throw new System.Security.Authentication.AuthenticationException();
            }
            // operatorId and the entry list are sent together, so the procedure can tie each
            // change to the operator. The list uses NText, as in AddTimesheetEntryMultiple.
            SqlParameter[] parameters = new[]
            {
                new SqlParameter("operatorId", SqlDbType.Int) { Value = operatorId },
                new SqlParameter("delimitedEntries", SqlDbType.NText, Resources.GetInt(14)) { Value = delimitedEntryList }
            };

            DataProvider.ExecuteNonQuery("TSM_UPDATETIMESHEETENTRIES", parameters);

            return true;
        }

        /// <summary>
        /// Deletes the entries in a delimited list on behalf of an operator, using the same
        /// two-parameter shape as UpdateTimesheetEntries.
        /// </summary>
        public static bool DeleteTimesheetEntries(int operatorId, string delimitedEntryList)
        {
            string ass = Assembly.GetCallingAssembly().FullName;
            var last = ass.LastIndexOf("Publickey=", StringComparison.Ordinal);
            if (!("9dc437c21aa75060c84dd591a65bb1ff9a26d2883988a50d424c837eff17fa969c4fc576118b763e58" +
                    "979d2321d18b3685a1abf335a780b399094ea237c2d81560787067d95b44554de3ac45b5bf0eda20060765c8947a4" +
                    "524ca70dc846c0f95a554624cc6d17f71bc376e8b80730fc94c74746879977309d0c363e35b4dc6035782d95ea3d9a5" +
                    "73368d3b7f831ab85b9871af60ed29c48154677013cc223d665e795cb69ab2a6411ba012f6dafc2105df680194fdef5" +
                    "2308816d5023284b3fc9c053f9cf6235553bac32eb70e9067865317778cd7c3aad1ef72d3c1433501415b4be1399685" +
                    "b3814e8881f472163dc5f7bd921b1ed812f108e052fce").Equals(ass.Substring(last + "Publickey=".Length)))
            {
                _logger.Error("Assembly does not have a valid strong name. Please recompile!");
                throw new System.Security.Authentication.AuthenticationException();
            }
            // Same parameter names and types as UpdateTimesheetEntries. Only the procedure name
            // differs between the two methods.
            SqlParameter[] parameters = new[]
            {
                new SqlParameter("operatorId", SqlDbType.Int) { Value = operatorId },
                new SqlParameter("delimitedEntries", SqlDbType.NText, Resources.GetInt(14)) { Value = delimitedEntryList }
            };

            // This is the same procedure that the three single-entry Add methods call with user,
            // department or range parameters. Here it gets operatorId and delimitedEntries
            // instead.
            DataProvider.ExecuteNonQuery("TSM_DELETETIMESHEETENTRIES", parameters);

            return true;
        }

        #endregion

        #region Common Code
        /// <summary>
        /// Records an event that a timesheet client connected, for the given operator, by writing
        /// to the general event store rather than a timesheet table.
        /// </summary>
        public static bool LogTimesheetClientConnection(int operatorId)
        {
            string ass = Assembly.GetCallingAssembly().FullName;
            var last = ass.LastIndexOf("Publickey=", StringComparison.Ordinal);
            if (!("9dc437c21aa75060c84dd591a65bb1ff9a26d2883988a50d424c837eff17fa969c4fc576118b763e58" +
                    "979d2321d18b3685a1abf335a780b399094ea237c2d81560787067d95b44554de3ac45b5bf0eda20060765c8947a4" +
                    "524ca70dc846c0f95a554624cc6d17f71bc376e8b80730fc94c74746879977309d0c363e35b4dc6035782d95ea3d9a5" +
                    "73368d3b7f831ab85b9871af60ed29c48154677013cc223d665e795cb69ab2a6411ba012f6dafc2105df680194fdef5" +
                    "2308816d5023284b3fc9c053f9cf6235553bac32eb70e9067865317778cd7c3aad1ef72d3c1433501415b4be1399685" +
                    "b3814e8881f472163dc5f7bd921b1ed812f108e052fce").Equals(ass.Substring(last + "Publickey=".Length)))
            {
                _logger.Error("Assembly does not have a valid strong name. Please recompile!");
                throw new System.Security.Authentication.AuthenticationException();
            }
            // nodeId and doorId are fixed at -1 and userName at an empty string, so only the
            // message id and the operator vary between calls. The message id comes from
            // EventMessage.MessageIds.TimesheetClientLogIn.
            SqlParameter[] parameters = new[]
            {
                new SqlParameter("nodeId", SqlDbType.Int) { Value = -1 },
                new SqlParameter("messageId", SqlDbType.Int) { Value = EventMessage.MessageIds.TimesheetClientLogIn },
                new SqlParameter("userId", SqlDbType.Int) { Value = operatorId },
                new SqlParameter("doorId", SqlDbType.Int) { Value = -1 },
                new SqlParameter("userName", SqlDbType.NVarChar) { Value = "" }
            };
   
            // MONITOR_ADDEVENT is shared with code outside this class, so its parameter list must
            // keep the five names used here.
            DataProvider.ExecuteNonQuery("MONITOR_ADDEVENT", parameters);

            return true;
        }

        /// <summary>
        /// Returns event log XML for the given date range. There is no user filter; any narrowing
        /// happens in the procedure.
        /// </summary>
        public static string ViewTimesheetEventLogs(DateTime startDate, DateTime endDate)
        {
            string ass = Assembly.GetCallingAssembly().FullName;
            var last = ass.LastIndexOf("Publickey=", StringComparison.Ordinal);
            if (!("9dc437c21aa75060c84dd591a65bb1ff9a26d2883988a50d424c837eff17fa969c4fc576118b763e58" +
                    "979d2321d18b3685a1abf335a780b399094ea237c2d81560787067d95b44554de3ac45b5bf0eda20060765c8947a4" +
                    "524ca70dc846c0f95a554624cc6d17f71bc376e8b80730fc94c74746879977309d0c363e35b4dc6035782d95ea3d9a5" +
                    "73368d3b7f831ab85b9871af60ed29c48154677013cc223d665e795cb69ab2a6411ba012f6dafc2105df680194fdef5" +
                    "2308816d5023284b3fc9c053f9cf6235553bac32eb70e9067865317778cd7c3aad1ef72d3c1433501415b4be1399685" +
                    "b3814e8881f472163dc5f7bd921b1ed812f108e052fce").Equals(ass.Substring(last + "Publickey=".Length)))
            {
                _logger.Error("Assembly does not have a valid strong name. Please recompile!");
                throw new System.Security.Authentication.AuthenticationException();
            }
            // The two dates are the only parameters and are sent as DateTime values under
            // startDate and endDate.
            SqlParameter[] parameters = new[]
            {
                new SqlParameter("startDate", SqlDbType.DateTime) { Value = startDate },
                new SqlParameter("endDate", SqlDbType.DateTime) { Value = endDate }
            };

            return DataProvider.ObtainXmlFromDatabase("TSM_VIEWTIMESHEETEVENTLOGS", parameters);
        }
        #endregion

        #region Timesheet Toolbar

        /// <summary>
        /// Runs a holiday transfer for a given adjustment year, given the start and end of the
        /// prior holiday year, and records the operator who started it.
        /// </summary>
        public static bool TransferHoliday(int operatorId, int yearOfAdjustment, DateTime priorHolidayYearStart, DateTime priorHolidayYearEnd)
        {
            string ass = Assembly.GetCallingAssembly().FullName;
            var last = ass.LastIndexOf("Publickey=", StringComparison.Ordinal);
            if (!("9dc437c21aa75060c84dd591a65bb1ff9a26d2883988a50d424c837eff17fa969c4fc576118b763e58" +
                    "979d2321d18b3685a1abf335a780b399094ea237c2d81560787067d95b44554de3ac45b5bf0eda20060765c8947a4" +
                    "524ca70dc846c0f95a554624cc6d17f71bc376e8b80730fc94c74746879977309d0c363e35b4dc6035782d95ea3d9a5" +
                    "73368d3b7f831ab85b9871af60ed29c48154677013cc223d665e795cb69ab2a6411ba012f6dafc2105df680194fdef5" +
                    "2308816d5023284b3fc9c053f9cf6235553bac32eb70e9067865317778cd7c3aad1ef72d3c1433501415b4be1399685" +
                    "b3814e8881f472163dc5f7bd921b1ed812f108e052fce").Equals(ass.Substring(last + "Publickey=".Length)))
            {
                _logger.Error("Assembly does not have a valid strong name. Please recompile!");
                throw new System.Security.Authentication.AuthenticationException();
            }
            // The four values are sent as given. The prior-year dates are not checked against
            // yearOfAdjustment here, so any consistency rule between them is up to the procedure.
            SqlParameter[] parameters = new[] 
            {
                new SqlParameter("operatorId", SqlDbType.Int) { Value = operatorId },
                new SqlParameter("yearOfAdjustment", SqlDbType.Int) { Value = yearOfAdjustment },
                new SqlParameter("priorHolidayYearStart", SqlDbType.DateTime) { Value = priorHolidayYearStart },
                new SqlParameter("priorHolidayYearEnd", SqlDbType.DateTime) { Value = priorHolidayYearEnd }
            };

            DataProvider.ExecuteNonQuery("TSM_TRANSFERHOLIDAY", parameters);

            return true;
        }

        /// <summary>
        /// Adds holiday year entries through TSM_ADDHOLIDAYYEARENTRIES, after the same caller check
        /// as the other methods.
        /// </summary>
        public static bool ImportPublicHolidays()
        {
            string ass = Assembly.GetCallingAssembly().FullName;
            var last = ass.LastIndexOf("Publickey=", StringComparison.Ordinal);
            if (!("9dc437c21aa75060c84dd591a65bb1ff9a26d2883988a50d424c837eff17fa969c4fc576118b763e58" +
                    "979d2321d18b3685a1abf335a780b399094ea237c2d81560787067d95b44554de3ac45b5bf0eda20060765c8947a4" +
                    "524ca70dc846c0f95a554624cc6d17f71bc376e8b80730fc94c74746879977309d0c363e35b4dc6035782d95ea3d9a5" +
                    "73368d3b7f831ab85b9871af60ed29c48154677013cc223d665e795cb69ab2a6411ba012f6dafc2105df680194fdef5" +
                    "2308816d5023284b3fc9c053f9cf6235553bac32eb70e9067865317778cd7c3aad1ef72d3c1433501415b4be1399685" +
                    "b3814e8881f472163dc5f7bd921b1ed812f108e052fce").Equals(ass.Substring(last + "Publickey=".Length)))
            {
                _logger.Error("Assembly does not have a valid strong name. Please recompile!");
                throw new System.Security.Authentication.AuthenticationException();
            }
            // This is the only call in the class that uses the ExecuteNonQuery overload with no
            // parameter array, so the procedure gets no input from this method.
            DataProvider.ExecuteNonQuery("TSM_ADDHOLIDAYYEARENTRIES");

            return true;
        }

        #endregion 
    }
}
