/*
 * Keeps the user and login state reported by the server, and merges fields from one or more
 * replies into a single instance. Processor reads each named field from a Message and overwrites
 * the matching property only when that field has a value, so a later reply that lacks a field
 * keeps the earlier value. Text fields are copied as they are. Numbers, Guids and the login result
 * are parsed, and "Y" flags become booleans. MfaType is then derived from the two MFA flags.
 */
using System;

namespace Zalleren.Login.Models
{
	public class LoginServerMessage
	{
		public int UserId { get; set; }
		public Guid UserGuid { get; set; }
		public string FirstName { get; set; }
		public string MiddleName { get; set; }
		public string Surname { get; set; }
		public string EmailAddress { get; set; }
		public string Username { get; set; }
		public int OperatorLevel { get; set; }
		public bool LockedOut { get; set; }
		public bool FirstTimeAppAuth { get; set; }
		public bool MfaEmailEnabled { get; set; }
		public bool MfaAppEnabled { get; set; }
		public Guid ChallengeToken { get; set; }
		public bool EmailSetUp { get; set; }

		public LoginResult LoginResult { get; set; }

		/// <summary>
		/// App is returned only when the app flag is set and the email flag is not, and Email only
		/// for the reverse; both set or both clear give Unknown.
		/// </summary>
		public MFAType MfaType { get { return MfaAppEnabled && !MfaEmailEnabled ? MFAType.App : !MfaAppEnabled && MfaEmailEnabled ? MFAType.Email : MFAType.Unknown; } }

		/// <summary>
		/// Changes the passed instance in place and returns that same instance, so calls can be
		/// chained across several replies.
		/// </summary>
		public static LoginServerMessage Processor(LoginServerMessage current, Message serverMessage)
		{
			var strUserId = serverMessage.GetValue("UserId");
			if (!string.IsNullOrWhiteSpace(strUserId))
			{
				// int.Parse throws on non-numeric text, and the exception escapes to the caller
				// with the earlier fields already applied.
				current.UserId = int.Parse(strUserId);
			}

			var strUserGuid = serverMessage.GetValue("USER_GUID");
			if (!string.IsNullOrWhiteSpace(strUserGuid))
			{
				current.UserGuid = Guid.Parse(strUserGuid);
			}

			var strFirstName = serverMessage.GetValue("FIRST_NAME");
			if (!string.IsNullOrWhiteSpace(strFirstName))
			{
				current.FirstName = strFirstName;
			}

			var strMiddleName = serverMessage.GetValue("MIDDLE_NAME");
			if (!string.IsNullOrWhiteSpace(strMiddleName))
			{
				current.MiddleName = strMiddleName;
			}

			var strSurname = serverMessage.GetValue("SURNAME");
			if (!string.IsNullOrWhiteSpace(strSurname))
			{
				current.Surname = strSurname;
			}

			var strEmailAddress = serverMessage.GetValue("EMAIL_ADDRESS");
			if (!string.IsNullOrWhiteSpace(strEmailAddress))
			{
				current.EmailAddress = strEmailAddress;
			}

			var strUsername = serverMessage.GetValue("USERNAME");
			if (!string.IsNullOrWhiteSpace(strUsername))
			{
				current.Username = strUsername;
			}

			var operatorLevel = serverMessage.GetValue("OperatorLevel");
			if (!string.IsNullOrWhiteSpace(operatorLevel))
			{
				current.OperatorLevel = int.Parse(operatorLevel);
			}

			// Any non-empty value other than "Y" sets the flag to false; a reply without the
			// field leaves it.
			var strLockedOut = serverMessage.GetValue("LOCKEDOUT");
			if (!string.IsNullOrEmpty(strLockedOut))
			{
				current.LockedOut = strLockedOut == "Y";
			}

			var strFirstTimeAppAuth = serverMessage.GetValue("FIRST_TIME_APP_AUTH");
			if (!string.IsNullOrEmpty(strFirstTimeAppAuth))
			{
				current.FirstTimeAppAuth = strFirstTimeAppAuth == "Y";
			}

			var strMfaEmailEnabled = serverMessage.GetValue("MFA_EMAIL_ENABLED");
			if (!string.IsNullOrEmpty(strMfaEmailEnabled))
			{
				current.MfaEmailEnabled = strMfaEmailEnabled == "Y";
			}

			var strMfaAppEnabled = serverMessage.GetValue("MFA_APP_ENABLED");
			if (!string.IsNullOrEmpty(strMfaAppEnabled))
			{
				current.MfaAppEnabled = strMfaAppEnabled == "Y";
			}

			var strChallengeToken = serverMessage.GetValue("CHALLENGE_TOKEN");
			if (!string.IsNullOrWhiteSpace(strChallengeToken))
			{
				var token = Guid.Parse(strChallengeToken);
				// A reply carrying Guid.Empty never overwrites a token that is already held.
				if (token != Guid.Empty)
				{
					current.ChallengeToken = token;
				}
			}

			var emailSetUp = serverMessage.GetValue("EMAIL_SET_UP");
			if (!string.IsNullOrEmpty(emailSetUp))
			{
				current.EmailSetUp = emailSetUp == "Y";
			}

			var loginResult = serverMessage.GetValue("LoginResult");
            if (!string.IsNullOrEmpty(loginResult))
            {
                // Enum.Parse accepts a member name or a numeric string and throws on any other
                // text.
                current.LoginResult = (LoginResult)Enum.Parse(typeof(LoginResult), loginResult);
            }

            return current;
        }
    }
}
