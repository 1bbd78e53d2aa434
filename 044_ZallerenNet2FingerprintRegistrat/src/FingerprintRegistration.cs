using log4net;
using Zalleren.Net2.Utils;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Zalleren.Net2.FingerprintRegistration
{
    /// <summary>
    /// COM clients create this class through the GUID and ProgId, so changing either breaks
    /// existing registrations. ClassInterfaceType.None exposes only the IFingerPrintRegistration
    /// members to COM.
    /// </summary>
    [Guid("68A08808-F8DA-47D3-A61A-06667D4AC42D")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ProgId("ZallerenNet2FingerprintRegistration.FingerprintRegistration")]
    public class FingerprintRegistration : IFingerPrintRegistration, IDisposable
    {
        /// <summary>
        /// The getters below read their results from this object, which the form receives by ref in
        /// StartRegistration.
        /// </summary>
        private telbeNorScanDetail _detail = new telbeNorScanDetail();
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Hidden from COM, so COM clients use the FormClosed() method instead.
        /// </summary>
        [ComVisible(false)]
        public bool _FormClosed { get; private set; }

        private EnrollmentForm _enrollmentForm;
        private bool _disposed;

        public FingerprintRegistration()
        {
        }

        public void StartRegistration(int userId, string dbCnn)
        {
            // This must be set before the timeout lookup, which reads through DataProvider.
            DataProvider.ConnectionString = dbCnn;

            var timeout = GetDefaultEthernetReaderTimeout();

            // The form reads the user (name, templates, enrolment) while it is built.
            _detail.UserID = userId;
            _enrollmentForm = new EnrollmentForm(timeout, dbCnn, ref _detail);
            _enrollmentForm.FormClosed += SetFormClosed;
        }

        /// <summary>
        /// Whether the last enrollment attempt was successful.
        /// </summary>
        /// <returns></returns>
        public bool EnrollmentSucessful()
        {
            return _detail.EnrollmentSucessful;
        }

        /// <summary>
        /// What token did the user attempt to enroll.
        /// </summary>
        /// <returns></returns>
        public int TokenID()
        {
            return _detail.TokenID;
        }

        /// <summary>
        /// Returns whether the window has been closed by the user.
        /// </summary>
        /// <returns></returns>
        public bool FormClosed()
        {
            return _FormClosed;
        }

        /// <summary>
        /// Catches the FormClosedEventHandler event and sets the _FormClosed
        /// variable to true.
        /// 
        /// This is needed to tell the user of the API whether or not the form has been
        /// closed, because there was no other way to tell that the form had been closed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetFormClosed(object sender, EventArgs e)
        {
            _FormClosed = true;
        }

        /// <summary>
        /// Gets the IDA Ethernet Reader time out from the database
        /// </summary>
        /// <returns></returns>
        private int GetDefaultEthernetReaderTimeout()
        {
            // This default is kept when the setting is absent or the lookup throws.
            var timeout = 30000;
            try
            {
                const string guid = "95c089ff-53e3-415e-ae6a-d8ef7a459317";
                const string key = "server_default_EthernetReaderTimeout";

                var data = DataProvider.GetApplicationSetting(key, guid, StringLookup.LookupString(4992));
                if (data != null)
                {
                    // The stored value is big-endian. Reversing the array in place puts it in host
                    // order on little-endian machines, so bytes 00 00 75 30 give 0x7530 = 30000.
                    // Data shorter than four bytes makes ToInt32 throw, and the default is kept.
                    if (BitConverter.IsLittleEndian)
                        Array.Reverse(data);    //we need all databraes we get and save to be in big Endian
                    timeout = BitConverter.ToInt32(data, 0);
                }
            }
            catch (Exception ex)
            {
                // The error is logged and swallowed so that registration still proceeds with the
                // default timeout.
                Logger.Error("Failed to GetDefaultEthernetReaderTimeout", ex);
            }
            return timeout;
        }

        /// <summary>
        /// Dispose of the objects, files etc (closes and destroys the form)
        /// </summary>
        [ComVisible(false)]
        public void Dispose()
        {
            Dispose(true);
            // Stops the finalizer from running again after an explicit Dispose.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose with (passed value if called by object or false if captured by the GC
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls leave the form alone.
            if (!_disposed)
            {
                if (disposing && _enrollmentForm != null)
                    _enrollmentForm.Dispose();
            }
            _disposed = true;
        }
        ~FingerprintRegistration()
        {
            Dispose(false);
        }
    }
}
