/*
 * Keeps a process-wide, thread-safe map from random Guid tokens to the operator id and UTC
 * creation time of a pending MFA challenge. GenerateToken purges entries older than five minutes
 * before adding its own. ValidateToken checks that the token exists, is fresh and belongs to the
 * operator, but neither removes nor alters it; callers drop it with RemoveToken. IsCompleted
 * starts false and nothing here changes it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// Manages challenge tokens for multi-factor authentication sessions.
    /// </summary>
    public class MfaChallengeTokenManager
    {
        /// <summary>
        /// Lazy builds the single instance on first read of Instance, thread-safely by default.
        /// </summary>
        private static readonly Lazy<MfaChallengeTokenManager> _instance =
            new Lazy<MfaChallengeTokenManager>(() => new MfaChallengeTokenManager());

        private readonly ConcurrentDictionary<Guid, MfaChallengeInfo> _challengeTokens;
        private static readonly TimeSpan SessionTimeout = TimeSpan.FromMinutes(5);

        private MfaChallengeTokenManager()
        {
            _challengeTokens = new ConcurrentDictionary<Guid, MfaChallengeInfo>();
        }

        public static MfaChallengeTokenManager Instance => _instance.Value;

        public Guid GenerateToken(int operatorId)
        {
            // Expired entries are purged only here, so without new tokens they stay in the map.
            RemoveExpiredTokens();
            Guid token = Guid.NewGuid();
            var challengeInfo = new MfaChallengeInfo
            {
                OperatorId = operatorId,
                SessionCreated = DateTime.UtcNow,
                IsCompleted = false
            };

            _challengeTokens[token] = challengeInfo;
            return token;
        }

        public bool ValidateToken(Guid token, int operatorId)
        {
            if (!_challengeTokens.TryGetValue(token, out var tokenInfo))
            {
                return false;
            }

            // A token older than five minutes is rejected even if no purge has run since.
            if ((DateTime.UtcNow - tokenInfo.SessionCreated) > SessionTimeout)
            {
                return false;
            }

            // A fresh token issued to operator 7 fails for operator 8.
            return tokenInfo.OperatorId == operatorId;
        }

        public void RemoveToken(Guid token)
        {
            _challengeTokens.TryRemove(token, out _);
        }

        public void ClearTokens()
        {
            _challengeTokens.Clear();
        }

        public bool TokenExists(Guid token)
        {
            return _challengeTokens.ContainsKey(token);
        }

        /// <summary>
        /// No age check, so expired but unpurged entries are included.
        /// </summary>
        public List<MfaChallengeInfo> GetAllUserTokens(int operatorId)
        {
            return _challengeTokens
                .Where(kvp => kvp.Value.OperatorId == operatorId)
                .Select(kvp => kvp.Value)
                .ToList();
        }

        public MfaChallengeInfo GetTokenInfo(Guid token)
        {
            // An unknown token yields the type's default value, and age is not checked.
            _challengeTokens.TryGetValue(token, out var tokenInfo);
            return tokenInfo;
        }

        private void RemoveExpiredTokens()
        {
            var now = DateTime.UtcNow;
            var expiredTokens = _challengeTokens
                .Where(kvp => (now - kvp.Value.SessionCreated) > SessionTimeout)
                .Select(kvp => kvp.Key)
                .ToList();

            foreach (var token in expiredTokens)
            {
                _challengeTokens.TryRemove(token, out _);
            }
        }
    }
}
