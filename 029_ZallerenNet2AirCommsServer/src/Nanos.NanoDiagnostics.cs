/*
 * Runs diagnostics on one device. RunTest sends a one-byte test code and judges the result from
 * the air channel's reply buffer. GetEasyproxDiagnosticValues reads diagnostic bytes and parses
 * them into an EasyproxDiagValues object. ConfirmFactoryDefaults pauses before calling
 * SetCheckedVersion(false).
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using log4net;

namespace Zalleren.Net2.AirCommsServer
{
    public sealed partial class Nanos : Dictionary<UInt64, INano>, INanos
    {
 
        private partial class Nano : INano
        {

            #region Methods


            #region Commands

            /// <summary>
            /// The return value only says whether the command succeeded; pass is true only when it
            /// succeeded and the first reply byte is 0.
            /// </summary>
            public bool RunTest(byte test, ref bool pass)
            {
                var data = new byte[1];
                pass = false;
                data[0] = test;
                var success = SendCommand(Commands.RunTest, data);
                if (success)
                {
                    // The reply is read from _airChannel.Data right after SendCommand, so this
                    // depends on that call having filled the buffer.
                    if (_airChannel.Data[0] == 0)
                    {
                        pass = true;
                    }
                }
                return success;
            }

            private EasyproxDiagValues GetEasyproxDiagnosticValues()
            {
                var values = new EasyproxDiagValues();

                var diag = new byte[1];
                // diag is passed by ref, so the read can replace the one-byte array it starts
                // with.
                if (SendReadCommandPlusData((byte)Commands.DiagnosticTests, ref diag))
                {
                    // Returns null both when the read fails and when SetValues rejects the bytes.
                    if (!values.SetValues(diag))
                        values = null;
                }
                else
                {
                    values = null;
                }

                return values;
            }

            private void ConfirmFactoryDefaults()
            {
                // Wait for 12 seconds to be sure that RTC synchronisation is complete
                Thread.Sleep(12000);

                // Confirm Factory Defaults -> in case any settings were changed.
                this.SetCheckedVersion(false);
            }

            #endregion
            #endregion
        }
    }
}
