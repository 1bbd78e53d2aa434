using System.Runtime.InteropServices;

namespace Zalleren.Net2.FingerprintRegistration
{
    /// <summary>
    /// COM interface of FingerprintRegistration: the members its COM clients call.
    /// </summary>
    [ComVisible(true)]
    public interface IFingerPrintRegistration
    {
        void StartRegistration(int userId, string dbCnn);

        bool EnrollmentSucessful();

        int TokenID();

        bool FormClosed();
    }
}
