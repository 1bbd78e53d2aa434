/*
 * Plays sound files from the Sounds\Server folder under the registry data path through one shared
 * SoundPlayer. Play stops any current sound before starting. A volatile flag records whether a
 * sound is playing, so that Stop, which may be called from another thread, can end a looping sound
 * or a sequence of repeats.
 */
using log4net;
using Zalleren.Net2.Utils;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Media;
using System.Reflection;

namespace Zalleren.Net2.CommsServer
{
    [ExcludeFromCodeCoverage]
    public static class ServerSoundPlayer
    {
        private static readonly SoundPlayer _serverSound = new SoundPlayer();
        private static readonly object _serverSoundLockObject = new object();
        private static volatile bool _isSoundPlaying;
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// A repeatCount of -1 loops in the background until Stop, 0 plays nothing, and a positive
        /// count plays synchronously that many times on the calling thread. With 3, the caller
        /// blocks through three plays unless Stop or shutdown is seen first; both are checked
        /// before each play.
        /// </summary>
        public static void Play(string filePath, int repeatCount)
        {
            if (App.ShuttingDown)
            {
                return;
            }
            Stop();
            try
            {
                _serverSound.SoundLocation = Path.Combine(RegistryFunctions.ReadDataPathFromRegistry(), @"Sounds\Server", filePath);
                if (repeatCount == -1)
                {
                    _serverSound.PlayLooping();
                    _isSoundPlaying = true;
                }
                else if (repeatCount == 0)
                {
                    _isSoundPlaying = false;
                }
                else
                {
                    _isSoundPlaying = true;
                    // Stop clears _isSoundPlaying, and this loop checks that flag before each
                    // play.
                    for (int count = 0; count < repeatCount; count++)
                    {
                        if (!_isSoundPlaying)
                        {
                            break;
                        }
                        if (App.ShuttingDown)
                        {
                            break;
                        }
                        _serverSound.PlaySync();
                    }
                }
            }
#pragma warning disable CC0004
            catch (TimeoutException)
            {
                _logger.Warn("SoundPlayer.Play() timed-out on '" + filePath + "'");
            }
            catch (FileNotFoundException)
            {
                _logger.Warn("SoundPlayer.Play() couldn't find file  '" + filePath + "'");
            }
            catch (Exception ex)
            {
                _logger.Warn(ex.ToString());
            }
#pragma warning restore CC0004
        }

        public static void Stop()
        {
            // The flag is checked and cleared under the lock so that two concurrent Stop calls
            // stop the player only once; Play writes the flag without taking this lock.
            lock (_serverSoundLockObject)
            {
                if (_isSoundPlaying)
                {
                    _serverSound.Stop();
                    _isSoundPlaying = false;
                }
            }
        }
    }
}
