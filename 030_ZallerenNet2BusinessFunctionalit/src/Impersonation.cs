/*
 * The constructor logs on with the given credentials through LogonUser, wraps the token in a
 * WindowsIdentity and impersonates it, keeping the resulting context until Dispose undoes it. The
 * token handle is closed before the constructor returns, so the instance holds only the context.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace Zalleren.Net2.BusinessFunctionality
{
    /// <summary>
    /// Runs the code inside its using block as the given Windows account; disposing it returns to
    /// the caller's own identity. A failed logon throws Win32Exception.
    /// </summary>
    internal sealed class Impersonation : IDisposable
    {
        private const int LOGON32_LOGON_INTERACTIVE = 2;
        private const int LOGON32_PROVIDER_DEFAULT = 0;

        private readonly WindowsImpersonationContext _context;

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LogonUser(string userName, string domain, string password, int logonType, int logonProvider, out IntPtr token);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        public Impersonation(string domain, string userName, string password)
        {
            IntPtr token;
            if (!LogonUser(userName, domain, password, LOGON32_LOGON_INTERACTIVE, LOGON32_PROVIDER_DEFAULT, out token))
            {
                // GetLastWin32Error returns LogonUser's error code here because the import
                // declares SetLastError; the exception carries that code.
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            try
            {
                using (var identity = new WindowsIdentity(token))
                {
                    _context = identity.Impersonate();
                }
            }
            finally
            {
                // Runs even if WindowsIdentity or Impersonate throws, so the handle is released on
                // every path after a successful logon.
                CloseHandle(token);
            }
        }

        public void Dispose()
        {
            // Undo comes first, so the thread returns to the caller's identity before the context
            // is released.
            _context.Undo();
            _context.Dispose();
        }
    }
}
