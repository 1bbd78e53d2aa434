using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using Zalleren.APIData.Net2.Services;
using Zalleren.Data.SqlClient;
using Zalleren.Net2.CommsServer.Interfaces;

namespace Zalleren.APIData.Net2.Net2Server
{
    // The synchronous data layer and helpers Net2ServerUsersService.cs is written against; they
    // are not in the first commit and are built here on ISqlClient and the Sql.Users queries.

    /// <summary>
    /// Whose view of the users a call runs in: Live sees every user (@IsAdmin = 1), Guard only
    /// those the operator's groups and departments allow (@IsAdmin = 0).
    /// </summary>
    public enum Mode
    {
        Live,
        Guard
    }

    public static class Net2ServerUtilities
    {
        /// <summary>A principal with an operator id works live; one without (a guard session) does not.</summary>
        public static bool GetIsLive(ICurrentPrincipalService currentPrincipal)
        {
            return currentPrincipal.GetUserId().HasValue;
        }
    }

    /// <summary>Maps a data-layer failure to the data-service exception a caller is given.</summary>
    public static class MapException
    {
        public static Exception Map(Exception exception, object id)
        {
            switch (exception)
            {
                case DataServiceException _:
                    return exception;
                case KeyNotFoundException _:
                    return new DataServiceDataNotFoundException();
                case InvalidOperationException _ when id == null:
                    return new DataServiceDataNotFoundException();
                case SqlException sql when sql.Number == DataConstants.EntityWithIdentifierDoesNotExistCode:
                    return new DataServiceDataNotFoundException();
                case SqlException sql when sql.Number == DataConstants.OtherOperationInProgressCode:
                    return new DataServiceDataValidationException(new Dictionary<string, string[]>
                    {
                        { ServiceConstants.DataValidationKey, new[] { ServiceConstants.ExistingUpdatePendingMessage } }
                    });
                default:
                    return new DataServiceException(DataConstants.AccessToDatabaseErrorText + " (" + id + ")", exception);
            }
        }
    }

    /// <summary>Translation hook for log texts; the catalogue is not in the source, so the text is returned as given.</summary>
    public static class Catalog
    {
        public static string GetString(string text) => text;
    }

    /// <summary>Log texts; the wording is not in the source, so each holds its name.</summary>
    public static class Net2ServerStrings
    {
        public const string RequestToPurge = "RequestToPurge";
    }

    /// <summary>Levels of the service's log entries.</summary>
    public enum Net2ServerLogEvents
    {
        Information,
        Warning,
        Error
    }

    public static class Net2ServerLogExtensions
    {
        static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(Net2ServerUsersService));

        /// <summary>Writes a log entry for the data service (the system event log keeps audit events only).</summary>
        public static void WriteEntry(this IEventWriterService eventWriter, string message, Net2ServerLogEvents level)
        {
            switch (level)
            {
                case Net2ServerLogEvents.Error: Log.Error(message); break;
                case Net2ServerLogEvents.Warning: Log.Warn(message); break;
                default: Log.Info(message); break;
            }
        }
    }

    /// <summary>Synchronous user data calls over ISqlClient (Sql.Users).</summary>
    public static class DataAccess
    {
        static Dictionary<string, object> UserParams(int userId, Mode mode) => new Dictionary<string, object>
        {
            { "@userid", userId },
            { "@IsAdmin", mode == Mode.Live ? 1 : 0 }
        };

        public static ETagResult<ImageData> GetUserImage(ISqlClient sqlClient, int userId, CancellationToken abortToken, string etag)
        {
            return sqlClient.GetSingleAsync<ETagResult<ImageData>>(Sql.Users.GetUserImage, new Dictionary<string, object>
            {
                { "@userId", userId },
                { "@ETag", (object)etag ?? DBNull.Value }
            }, abortToken).GetAwaiter().GetResult();
        }

        public static ETagResult<ImageData> DoSetUserImage(ISqlClient sqlClient, int userId, ImageData imageData, CancellationToken abortToken, Mode mode)
        {
            DoUpdateUserImage(sqlClient, userId, abortToken, imageData, mode);
            return GetUserImage(sqlClient, userId, abortToken, null);
        }

        public static void DoUpdateUserImage(ISqlClient sqlClient, int userId, CancellationToken abortToken, ImageData imageData, Mode mode)
        {
            // The user must be visible in this mode before the image is touched.
            GetUser(sqlClient, userId, abortToken, mode);
            if (imageData == null)
            {
                sqlClient.ExecuteNonQueryAsync(Sql.Users.DeleteUserImage, new Dictionary<string, object> { { "@UserID", userId } }, abortToken).GetAwaiter().GetResult();
                return;
            }

            sqlClient.ExecuteNonQueryAsync(Sql.Users.SetUserImage, new Dictionary<string, object>
            {
                { "@UserID", userId },
                { "@Photo", Convert.FromBase64String(imageData.Base64Data) }
            }, abortToken).GetAwaiter().GetResult();
        }

        public static User GetUser(ISqlClient sqlClient, int userId, CancellationToken abortToken)
        {
            return sqlClient.GetSingleAsync<User>(Sql.Users.GetById, UserParams(userId, Mode.Live), abortToken).GetAwaiter().GetResult();
        }

        /// <summary>The user as this mode sees it, or null when it sees none.</summary>
        public static User GetUser(ISqlClient sqlClient, int userId, CancellationToken abortToken, Mode mode)
        {
            try
            {
                return sqlClient.GetSingleAsync<User>(Sql.Users.GetById, UserParams(userId, mode), abortToken).GetAwaiter().GetResult();
            }
            catch (KeyNotFoundException)
            {
                return null;
            }
        }

        public static IEnumerable<User> GetUsers(ISqlClient sqlClient, CancellationToken abortToken)
        {
            return sqlClient.GetCollectionAsync<User>(Sql.Users.GetAll, new Dictionary<string, object> { { "@IsAdmin", 1 } }, abortToken).GetAwaiter().GetResult();
        }

        public static IEnumerable<User> GetUsersInDepartment(ISqlClient sqlClient, int departmentId, CancellationToken abortToken)
        {
            return sqlClient.GetCollectionAsync<User>(Sql.Users.GetUsersInDepartment, new Dictionary<string, object>
            {
                { "@departmentId", departmentId },
                { "@IsAdmin", 1 }
            }, abortToken).GetAwaiter().GetResult();
        }

        public static IEnumerable<User> GetUsersInNoDepartment(ISqlClient sqlClient, CancellationToken abortToken)
        {
            return sqlClient.GetCollectionAsync<User>(Sql.Users.GetUsersInNoDepartment, new Dictionary<string, object> { { "@IsAdmin", 1 } }, abortToken).GetAwaiter().GetResult();
        }

        /// <summary>All users, with a PIN that is not of the configured length blanked.</summary>
        public static IEnumerable<User> GetUsersSummaryInfo(ISqlClient sqlClient, int pinLength, CancellationToken abortToken)
        {
            var users = GetUsers(sqlClient, abortToken).ToList();
            foreach (var user in users.Where(u => u.PIN != null && u.PIN.Length != pinLength))
            {
                user.PIN = null;
            }

            return users;
        }

        public static void RemoveUser(ISqlClient sqlClient, int userId, Mode mode)
        {
            if (GetUser(sqlClient, userId, CancellationToken.None, mode) == null)
            {
                throw new DataServiceDataNotFoundException();
            }

            sqlClient.ExecuteNonQueryAsync(Sql.Users.DeleteUser, new Dictionary<string, object> { { "@UserID", userId } }, CancellationToken.None).GetAwaiter().GetResult();
        }

        public static void PurgeUser(ISqlClient sqlClient, int userId)
        {
            sqlClient.ExecuteNonQueryAsync(Sql.Users.PurgeUser, new Dictionary<string, object> { { "@UserID", userId } }, CancellationToken.None).GetAwaiter().GetResult();
        }

        public static void PurgeMultipleUsers(ISqlClient sqlClient, int[] userIds)
        {
            foreach (var userId in userIds)
            {
                PurgeUser(sqlClient, userId);
            }
        }

        public static void RemoveMultipleUsers(ISqlClient sqlClient, int[] userIds)
        {
            foreach (var userId in userIds)
            {
                sqlClient.ExecuteNonQueryAsync(Sql.Users.DeleteUser, new Dictionary<string, object> { { "@UserID", userId } }, CancellationToken.None).GetAwaiter().GetResult();
            }
        }
    }
}
