using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Zalleren.APIData.Net2.Services;
using Zalleren.APIData.Net2.Net2Server.Sql;
using Zalleren.Data.SqlClient;
using Zalleren.Net2.CommsServer;

namespace Zalleren.APIData.Net2.Net2Server
{
    /// <summary>
    /// Authentication service for the Net2 server
    /// </summary>
    public class Net2ServerApiAuthorizationService : IApiAuthorizationService
    {
        private readonly CancellationToken _abortToken;
        private readonly ISqlClient _sqlClient;
        private readonly IEventWriterService _eventWriter;
        private readonly string _siteName;
        private readonly bool _isLocal;
        private readonly INet2MFAProvider _mfaProvider;

		/// <summary>
		/// Construct a Net2 server API authentication service
		/// </summary>
		/// <param name="sqlClient">The SQL client to use in database queries</param>
		/// <param name="abortToken">The cancellation token to use in async database queries</param>
		/// <param name="eventWriter">The event writer to record login attempts to the database</param>
		/// <param name="siteName">The site name to display in the UI</param>
		public Net2ServerApiAuthorizationService(ISqlClient sqlClient, CancellationToken abortToken,
            IEventWriterService eventWriter, INet2MFAProvider mfaProvider, 
            string siteName, bool isLocal = false)
        {
            _abortToken = abortToken;
            _sqlClient = sqlClient;
            _eventWriter = eventWriter;
            _siteName = siteName;
            _isLocal = isLocal;
            _mfaProvider = mfaProvider;
        }


		/// <summary>
        /// Check a given operator's credentials against the databse
        /// </summary>
        /// <param name="accessRequest">The access request object to assess</param>
        /// <returns></returns>
        public async Task<AuthorizationResponse> RequestApiAccessAsync(AuthorizationRequest accessRequest)
        {
            Operator op = null;
            if (string.IsNullOrEmpty(accessRequest.RefreshToken))
            {
                if (string.IsNullOrEmpty(accessRequest.Username))
                {
                    var validationErrors = new Dictionary<string, string[]>();
                    validationErrors.Add("accessRequest", new[] { "Username is required" });
                    throw new DataServiceDataValidationException(validationErrors);
                }
            }

			// Clean up expired MFA tokens
			await _sqlClient.ExecuteNonQueryAsync(Sql.Authentication.DeleteExpiredTokens, _abortToken);

			if (!string.IsNullOrEmpty(accessRequest.ChallengeToken))
			{
				Guid challengeToken = Guid.Parse(accessRequest.ChallengeToken);

				if (!MfaChallengeTokenManager.Instance.TokenExists(challengeToken))
				{
					throw new DataServiceUnauthorizedException();
				}

				// check challenge token validity
				var tokenInfo = MfaChallengeTokenManager.Instance.GetTokenInfo(challengeToken);

				if (!tokenInfo.IsCompleted)
				{
					throw new DataServiceUnauthorizedException();
				}

				try
				{
					var sqlParams = new Dictionary<string, object>
					{
						{"OperatorId", tokenInfo.OperatorId}
					};

					op = await _sqlClient.GetSingleAsync<Operator>(Authentication.GetOperatorByUserId, sqlParams, _abortToken);

					MfaChallengeTokenManager.Instance.RemoveToken(challengeToken);

					await _eventWriter.AddNewSystemEvent(op.UserID, SystemEventTypes.OperatorsAPI,
						SystemEventSubTypes.APILogin, "");
				}
				catch (KeyNotFoundException)
				{
					throw new DataServiceUnauthorizedException();
				}
			}
			else if (!string.IsNullOrEmpty(accessRequest.RefreshToken))
			{
				try
				{
					var sqlParams = new Dictionary<string, object>
					{
						{Authentication.RefreshToken, HashFunctions.ToHash(accessRequest.RefreshToken)}
					};

					op = await _sqlClient.GetSingleAsync<Operator>(Authentication.GetOperatorByRefreshToken, sqlParams, _abortToken);
				}
				catch (KeyNotFoundException)
				{
					throw new DataServiceUnauthorizedException();
				}
			}
			else
			{
				// Decrypt the randomised stuff
				var password = _isLocal ? accessRequest.PasswordHash : UnobfuscateRequestPassword(accessRequest.PasswordHash, Guid.Parse(accessRequest.ClientId));

				var sqlParams = new Dictionary<string, object>
				{
					{Authentication.Username, accessRequest.Username}
				};

				var operators = await _sqlClient
					.GetCollectionAsync<Operator>(Authentication.GetOperatorByUsername, sqlParams, _abortToken);

				var users = operators as IList<Operator> ?? operators.ToList();
				if (!users.Any())
				{
					throw new DataServiceUnauthorizedException();
				}

				if (users.All(u => _mfaProvider.IsOperatorLockedOut(u.UserID)))
				{
					throw DataServiceValidationErrors
						.Exception("User is temporarily locked out due to too many failed login attempts");
				}

				// go through each operator and attempt to confirm the password hash
				foreach (var user in users)
				{
					// Check the hashed password matches
					if (!_mfaProvider.IsOperatorLockedOut(user.UserID) && HashFunctions.VerifyHashedValueWithSalt(user.PasswordHash, password))
					{
						op = user;
						break;
					}
				}

				// if authentication failed
				if (op == null)
				{
					foreach (var user in users)
					{
						await _mfaProvider.RecordFailedLoginAttemptAsync(user.UserID);
					}

					throw new DataServiceUnauthorizedException();
				}

				if (op.UserID < 1)
				{
					if (_isLocal)
					{
						if (op.UserID < 0 && op.UserID != -2)
						{
							var validationErrors = new Dictionary<string, string[]>();
							validationErrors.Add("accessRequest", new[] { "User is disabled" });
							throw new DataServiceDataValidationException(validationErrors);
						}
					}
					else
					{
						throw DataServiceValidationErrors
							.Exception("Unable to log in with system operator.");
					}
				}

				if (_mfaProvider.IsOperatorLockedOut(op.UserID))
				{
					throw DataServiceValidationErrors
						.Exception("User is temporarily locked out due to too many failed login attempts");
				}

				// Check if the user is a limited operator.
				if (op.CustomTemplateId > 0)
				{
					throw new DataServiceUnauthorizedException();
				}

				if (op.UserID >= 0)
				{
					// Check if MFA is required for the user
					if (_mfaProvider.IsMFARequired(op.UserID))
					{
						var mfaSettings = _mfaProvider.GetMFASettings();

						var mfaMethods = new List<string>();

						if (mfaSettings.AppMFA_Enabled)
						{
							mfaMethods.Add("app");
						}
						if (mfaSettings.EmailMFA_Enabled)
						{
							mfaMethods.Add("email");
						}

						string[] mfaOptions = mfaMethods.ToArray();

						if (mfaOptions.Length > 0)
						{
							// Generate a new MFA token and store it
							var mfaToken = MfaChallengeTokenManager.Instance.GenerateToken(op.UserID);
							var challengeToken = mfaToken.ToString();

							// Request MFA
							throw new MfaRequiredException(new MfaRequiredExceptionResponse(mfaOptions, challengeToken));
						}
					}
				}

				await _eventWriter.AddNewSystemEvent(op.UserID, SystemEventTypes.OperatorsAPI,
					SystemEventSubTypes.APILogin, "");
			}


			string newToken = null;
			// if the request is asking for an new refresh token, generate one
			if (accessRequest.GenerateRefreshToken)
			{
                if (string.IsNullOrEmpty(accessRequest.RefreshToken))
                {
                    newToken = await CreateRefreshToken(op.UserID);
                }
                else
                {
                    newToken = await RenewRefreshToken(accessRequest.RefreshToken);
                }
            }

			// cast the integer permissions value to the nice enum form
			var rights = CastOperatorRights(op.UserID, op.OperatorRightsHash, op.EncryptionType);

			return new AuthorizationResponse
			{
				RefreshToken = newToken,
				Claims = new UserClaims
				{
					Id = op.UserID,
					Role = rights,
                    CanViewEvents = op.ViewEventsOverride,
					UserName = op.Username,
					Tenant = _siteName
				}
            };
		}

		private async Task<string> CreateRefreshToken(int userId)
		{
			string token = GenerateNewRefreshToken();

			var sqlParams = new Dictionary<string, object>
			{
				{Authentication.RefreshToken, HashFunctions.ToHash(token)},
				{Authentication.Operator, userId}
			};

			sqlParams.Add(Authentication.LastUsed, _isLocal ? DateTime.Now.AddDays(30) : DateTime.Now.AddHours(6));
			sqlParams.Add(Authentication.Expires, _isLocal ? DateTime.Now.AddDays(30) : DateTime.Now.AddDays(365));

			// add the random guid to the database
			await _sqlClient.ExecuteNonQueryAsync(Authentication.AddNewRefreshToken, sqlParams, _abortToken);

			return token;
		}

		private async Task<string> RenewRefreshToken(string oldRefreshToken)
		{
			string newToken = GenerateNewRefreshToken();

			var sqlParams = new Dictionary<string, object>
			{
				{Authentication.OldRefreshToken, HashFunctions.ToHash(oldRefreshToken)},
				{Authentication.NewRefreshToken, HashFunctions.ToHash(newToken)},
				{Authentication.Expires, _isLocal ? DateTime.Now.AddDays(30) : DateTime.Now.AddHours(6)}
			};

			// add the random guid to the database
			await _sqlClient.ExecuteNonQueryAsync(Authentication.UpdateRefreshToken, sqlParams, _abortToken);

			return newToken;
		}


		/// <summary>
		/// Remove an operator's refresh token from the database, taking back access to the API for them
		/// </summary>
		/// <param name="refreshToken">The refresh token to revoke</param>
		/// <returns></returns>
		public async Task RevokeApiAccessAsync(string refreshToken)
		{
			Operator op;

			var sqlParams = new Dictionary<string, object> { { Authentication.RefreshToken, HashFunctions.ToHash(refreshToken) } };
			try
			{
				op = await _sqlClient.GetSingleAsync<Operator>(Authentication.GetOperatorByRefreshToken, sqlParams, _abortToken);
			}
			catch (KeyNotFoundException)
			{
				throw new DataServiceDataNotFoundException();
			}

			await _sqlClient.ExecuteNonQueryAsync(Authentication.DeleteRefreshToken, sqlParams, _abortToken);

			await _eventWriter.AddNewSystemEvent(op.UserID, SystemEventTypes.OperatorsAPI,
					SystemEventSubTypes.APILogoff, string.Empty);
		}


        /// <summary>
        /// Create a refresh token for an off-engine instance
        /// </summary>
        /// <returns></returns>
        public string CreateEngineRefreshToken()
        {
            return CreateZallerenRefreshToken(-1);
        }


        /// <summary>
        /// Create a refresh token for API use
        /// </summary>
        /// <returns></returns>
        public string CreateApiRefreshToken()
        {
            return CreateZallerenRefreshToken(-8);
        }


        private string CreateZallerenRefreshToken(int _userId)
        {
            var sqlParams = new Dictionary<string, object> { { Authentication.Operator, _userId } };

            _sqlClient.ExecuteNonQueryAsync(Authentication.DeleteUserRefreshTokens, sqlParams, _abortToken).GetAwaiter().GetResult();

            var token = GenerateNewRefreshToken();

            sqlParams = new Dictionary<string, object>
            {
                { Authentication.RefreshToken, HashFunctions.ToHash(token) },
                { Authentication.Operator, _userId },
                { Authentication.LastUsed, DBNull.Value },
                { Authentication.Expires, DBNull.Value }
            };

            _sqlClient.ExecuteNonQueryAsync(Authentication.AddNewRefreshToken, sqlParams, _abortToken).GetAwaiter().GetResult();

            return token;
        }


        private string GenerateNewRefreshToken()
        {
            // give them a temporary access token that they can use to cache their login while only sending us over SSL once
            var guid = Guid.NewGuid();

            return guid.ToString();
        }


        /// <summary>
        /// Decrypt an operator's stored rights into an operator rights instance
        /// </summary>
        /// <param name="encryptedRights">The encrypted permissions</param>
        /// <returns></returns>
        private OperatorRights CastOperatorRights(int userId, string encryptedRights, int encryptionType)
        {
            // If the rights are encrypted using the old rijndael scheme, call the
            // legacy OperatorRights decrypt function.
            string decryptedRights = encryptionType != 0 ? RijndaelDecrypt(encryptedRights) : DecryptOperatorRights(encryptedRights);

            string engineUserId = decryptedRights.Remove(6);
            string op = decryptedRights.Substring(6);

            // if the correct user ID isn't included they are requesting permissions of another user
            // Ignore this for negative (system) user ids
            if (userId >= 0 && int.Parse(engineUserId) != userId)
            {
                throw new DataServiceUnauthorizedException();
            }

            if (userId < 0 && userId != -2)
            {
                return OperatorRights.SystemEngineer;
            }

            return (OperatorRights)int.Parse(op);
        }


        private string RijndaelDecrypt(string encryptedPassword)
        {
            // Extract the key and IV from the string
            byte[] combined = SoapHexBinary.Parse(encryptedPassword).Value;

            var keyBytes = HashFunctions.HexStringToByteArray("<OPERATOR_RIGHTS_KEY_HEX>");
            var ivBytes = new byte[16];
            var encryptedPassword64bytes = new byte[combined.Length - 16];

            Array.Copy(combined, 0, ivBytes, 0, 16);
            Array.Copy(combined, 16, encryptedPassword64bytes, 0, encryptedPassword64bytes.Length);

            byte[] decryptedData;
            int decCount;

            using (var decryptor = new RijndaelManaged { Mode = CipherMode.CBC, Padding = PaddingMode.ISO10126, KeySize = 256 }.CreateDecryptor(keyBytes, ivBytes))
            {
                using (var ms = new MemoryStream(encryptedPassword64bytes))
                using (var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                {
                    // using the decryptor we can transform the encoded bytes back into our clear text string
                    decryptedData = new byte[encryptedPassword64bytes.Length];
                    decCount = cs.Read(decryptedData, 0, decryptedData.Length);

                    ms.Close();
                    cs.Close();
                }
            }

            return Encoding.Unicode.GetString(decryptedData, 0, decCount);
        }

        /// Used to decode the encrypted password strings for parameters in API requests.
        /// Strings are decrypted using AES with a zero IV. The key is the supplied client_id.
        public string UnobfuscateRequestPassword(string cryptString, Guid clientId)
        {
            string decodedString;
            var encryptedBytes = Convert.FromBase64String(cryptString);

            using (var aes = new AesManaged())
            {
                aes.Key = clientId.ToByteArray();
                // This needs to be set to 0
                aes.IV = Enumerable.Repeat(Convert.ToByte(0), 16).ToArray();

                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(encryptedBytes, 0, encryptedBytes.Length);
                        cs.Close();
                    }

                    decodedString = Encoding.UTF8.GetString(ms.ToArray());
                }
            }

            return decodedString;
        }


        private static string DecryptOperatorRights(string encryptedPassword)
        {
            // The old hashing system for operator right is not symmetric.

            int id = encryptedPassword.Length;

            // Get the input string split into bytes of two hex characters
            byte[] _numberList = new byte[id / 2];
            int _number = 0;
            for (int _i = 0; _i < id; _i += 2)
            {
                _numberList[_number] = Convert.ToByte(encryptedPassword.Substring(_i, 2), 16);
                _number++;
            }


            // This is the counter used to unmask the password
            var counter = (_numberList.Length * _numberList.Length) % 13;
            byte[] _decryptMask = new byte[_numberList.Length];

            for (int _i = 0; _i < _numberList.Length; _i++)
            {
                byte _encrypted = _numberList[_i];

                // Xor the input counter with the value, which flips it back to what it was before
                _encrypted ^= (byte)counter;

                // If the index is the last index of the number list, don't xor the value with the
                // subsequent index
                if (_i != (_numberList.Length - 1))
                {
                    // Xor the value with the subsequent value
                    _encrypted ^= _numberList[_i + 1];
                    // Xor the value again by it's index
                    _encrypted ^= (byte)_i;
                }

                //Xor the value with the length
                // =======================================================================================
                // This is where the operation is asymmetric, since we can't guarantee the length of
                // The original string
                // =======================================================================================
                _encrypted ^= (byte)_numberList.Length;

                _decryptMask[_i] = _encrypted;
            }
            // Go in reverse order, starting at the last index, decrementing each pass
            byte[] _decrypted = new byte[_decryptMask.Length];
            for (int _i = _decryptMask.Length - 1; _i >= 0; _i--)
            {
                byte _encrypted = _decryptMask[_i];
                if (_i == 0)
                {
                    _encrypted ^= (byte)counter;
                }
                else
                {
                    _encrypted ^= _decryptMask[_i - 1];
                    _encrypted ^= (byte)_i;
                }
                _encrypted ^= (byte)_decryptMask.Length;
                _decrypted[_i] = _encrypted;
            }

            return System.Text.Encoding.ASCII.GetString(_decrypted).Trim();
        }
    }
}
