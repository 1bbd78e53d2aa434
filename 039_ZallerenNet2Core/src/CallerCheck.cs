using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using log4net;

namespace Zalleren.Net2.Core
{
    /// <summary>
    /// The check behind CameraManager's and AuxiliaryDeviceManager's CallingAssemblyValidator (not in
    /// the source). Called from the validator, which is called from the public method, so the
    /// assembly to check is three frames up; Assembly.GetCallingAssembly here would give this
    /// assembly. Like EventManager's check: the text after the last comma of the caller's full name
    /// must be ApplicationInitialisationParent.ZallerenPublicKeyToken, else AuthenticationException.
    /// </summary>
    internal static class CallerCheck
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ValidateCallerOfPublicMethod()
        {
            MethodBase caller = new StackFrame(3, false).GetMethod();
            string callingAssemblyFullName = caller == null ? string.Empty : caller.DeclaringType.Assembly.FullName;
            int lastIndexOfComma = callingAssemblyFullName.LastIndexOf(",", StringComparison.Ordinal);
            if (0 != string.CompareOrdinal(ApplicationInitialisationParent.ZallerenPublicKeyToken, callingAssemblyFullName.Substring(lastIndexOfComma + ",".Length)))
            {
                _logger.Error("Static method was called from an unauthorised assembly");
                throw new AuthenticationException();
            }
        }
    }
}
