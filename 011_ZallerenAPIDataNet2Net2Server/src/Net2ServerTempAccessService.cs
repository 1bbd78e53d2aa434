/*
 * Grants and revokes temporary access for single users, lists of users and departments, and checks
 * whether a user has temporary access, by forwarding each request to the static UserManager. Every
 * grant and revoke call passes the current principal's user id as the final argument, read fresh
 * on each call rather than cached. The grant and revoke methods turn a false result from
 * UserManager into an exception, so when they return normally they return true. The TimeSpan
 * overloads turn a duration into an absolute expiry from the local clock and then make the same
 * UserManager call as their DateTime counterparts.
 */
using AutoMapper;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;
using Zalleren.APIData.Net2.Net2Server.MappingProfiles;
using Zalleren.Data.SqlClient;
using Zalleren.Net2.Core;
using Zalleren.Net2.CommsServer;
using Zalleren.Net2.Utils;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Zalleren.APIData.Net2.Net2Server
{
    public class Net2ServerTempAccessService : ITempAccessServiceLocal
    {
        private readonly CancellationToken _abortToken;
        private readonly ISqlClient _sqlClient;
        /// <summary>
        /// Queried through GetUserId().Value inside every grant and revoke method, so each
        /// operation uses whichever principal is current when it runs.
        /// </summary>
        private readonly ICurrentPrincipalService _currentPrincipal;

        public Net2ServerTempAccessService(ISqlClient sqlClient, CancellationToken abortToken, ICurrentPrincipalService currentPrincipal)
        {
            _abortToken = abortToken;
            _currentPrincipal = currentPrincipal;
            _sqlClient = sqlClient;
        }

        /// <summary>
        /// A false result becomes a DataServiceDataValidationException holding one entry, key
        /// "REVOKE" with a single message, so callers handle failure by catching rather than by
        /// testing the returned bool.
        /// </summary>
        public bool RevokeAllTemporaryAccessAssignments()
        {
            var result = UserManager.RevokeAllTemporaryAccessAssignments(_currentPrincipal.GetUserId().Value);

            if (!result)
            {
                var errorDictionary = new Dictionary<string, string[]>();
                errorDictionary.Add("REVOKE", new string[] { "Revoke failed" });
                throw new DataServiceDataValidationException(errorDictionary);
            }

            return result;
        }

        /// <summary>
        /// Same pattern as the revoke-all method: the department id is passed through unchanged,
        /// and a false result throws with the "REVOKE" key.
        /// </summary>
        public bool RevokeDepartmentTemporaryAccess(int departmentId)
        {
            var result = UserManager.RevokeDepartmentTemporaryAccess(departmentId, _currentPrincipal.GetUserId().Value);

            if (!result)
            {
                var errorDictionary = new Dictionary<string, string[]>();
                errorDictionary.Add("REVOKE", new string[] { "Revoke failed" });
                throw new DataServiceDataValidationException(errorDictionary);
            }

            return result;
        }

        /// <summary>
        /// The whole list goes to UserManager in one call, so a single false result fails the
        /// request as a whole and no per-user outcome is reported here.
        /// </summary>
        public bool RevokeUserTemporaryAccess(List<int> userIds)
        {
            var result = UserManager.RevokeUserTemporaryAccess(userIds, _currentPrincipal.GetUserId().Value);

            if (!result)
            {
                var errorDictionary = new Dictionary<string, string[]>();
                errorDictionary.Add("REVOKE", new string[] { "Revoke failed" });
                throw new DataServiceDataValidationException(errorDictionary);
            }

            return result;
        }

        /// <summary>
        /// The single-user overload differs from the list overload only in passing one id; the
        /// failure handling is the same.
        /// </summary>
        public bool RevokeUserTemporaryAccess(int userId)
        {
            var result = UserManager.RevokeUserTemporaryAccess(userId, _currentPrincipal.GetUserId().Value);

            if (!result)
            {
                var errorDictionary = new Dictionary<string, string[]>();
                errorDictionary.Add("REVOKE", new string[] { "Revoke failed" });
                throw new DataServiceDataValidationException(errorDictionary);
            }

            return result;
        }

        /// <summary>
        /// Failures in the grant methods are reported under the key "DATETIME" rather than
        /// "REVOKE", and the expiry time is passed through unchanged.
        /// </summary>
        public bool SetDepartmentTemporaryAccess(int departmentId, int accessLevelId, DateTime expiryDateTime)
        {
            var result = UserManager.SetDepartmentTemporaryAccess(departmentId, accessLevelId, expiryDateTime, _currentPrincipal.GetUserId().Value);

            if (!result)
            {
                var errorDictionary = new Dictionary<string, string[]>();
                errorDictionary.Add("DATETIME", new string[] { "Setting revoke failed" });
                throw new DataServiceDataValidationException(errorDictionary);
            }

            return result;
        }

        /// <summary>
        /// Expiry is local time now plus the duration, so a call at 14:00 with two hours gives
        /// 16:00; a negative duration gives an expiry already in the past, and a duration that goes
        /// beyond DateTime's range makes Add throw ArgumentOutOfRangeException.
        /// </summary>
        public bool SetDepartmentTemporaryAccess(int departmentId, int accessLevelId, TimeSpan duration)
        {
            var expiryDateTime = DateTime.Now.Add(duration);

            var result = UserManager.SetDepartmentTemporaryAccess(departmentId, accessLevelId, expiryDateTime, _currentPrincipal.GetUserId().Value);

            // Failure here throws a plain Exception with no error dictionary, so a handler that
            // catches only DataServiceDataValidationException will not catch it.
            if (!result)
            {
                throw new Exception();
            }

            return result;
        }

        public bool SetUserTemporaryAccess(List<int> userIds, int accesslevelId, DateTime expiryDateTime)
        {
            var result = UserManager.SetUserTemporaryAccess(userIds, accesslevelId, expiryDateTime, _currentPrincipal.GetUserId().Value);

            if (!result)
            {
                var errorDictionary = new Dictionary<string, string[]>();
                errorDictionary.Add("DATETIME", new string[] { "Setting revoke failed" });
                throw new DataServiceDataValidationException(errorDictionary);
            }

            return result;
        }

        /// <summary>
        /// Converts the duration as the department overload does, but reports failure with the
        /// "DATETIME" validation exception.
        /// </summary>
        public bool SetUserTemporaryAccess(List<int> userIds, int accesslevelId, TimeSpan duration)
        {
            var expiryDateTime = DateTime.Now.Add(duration);
            var result = UserManager.SetUserTemporaryAccess(userIds, accesslevelId, expiryDateTime, _currentPrincipal.GetUserId().Value);

            if (!result)
            {
                var errorDictionary = new Dictionary<string, string[]>();
                errorDictionary.Add("DATETIME", new string[] { "Setting revoke failed" });
                throw new DataServiceDataValidationException(errorDictionary);
            }

            return result;
        }

        public bool SetUserTemporaryAccess(int userId, int accesslevelId, DateTime expiryDateTime)
        {
            var result = UserManager.SetUserTemporaryAccess(userId, accesslevelId, expiryDateTime, _currentPrincipal.GetUserId().Value);

            if (!result)
            {
                var errorDictionary = new Dictionary<string, string[]>();
                errorDictionary.Add("DATETIME", new string[] { "Setting revoke failed" });
                throw new DataServiceDataValidationException(errorDictionary);
            }

            return result;
        }

        /// <summary>
        /// Uses the same local-clock expiry arithmetic as the other duration overloads, for a
        /// single user id.
        /// </summary>
        public bool SetUserTemporaryAccess(int userId, int accesslevelId, TimeSpan duration)
        {
            var expiryDateTime = DateTime.Now.Add(duration);
            var result = UserManager.SetUserTemporaryAccess(userId, accesslevelId, expiryDateTime, _currentPrincipal.GetUserId().Value);

            if (!result)
            {
                var errorDictionary = new Dictionary<string, string[]>();
                errorDictionary.Add("DATETIME", new string[] { "Setting revoke failed" });
                throw new DataServiceDataValidationException(errorDictionary);
            }

            return result;
        }

        /// <summary>
        /// This method has no failure check and needs no current principal: the bool from
        /// UserManager is returned as it is, so false comes back as a value and is never thrown.
        /// </summary>
        public bool UserHasTemporaryAccess(int userId)
        {
            return UserManager.UserHasTemporaryAccess(userId);
        }
    }
}
