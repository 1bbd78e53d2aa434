/*
 * Declares P/Invoke entry points so managed code can call a reader communication library
 * (SBPCCOMM.DLL), kernel32, Winsock and a card library (HIDPC.dll). The methods hold no managed
 * logic, so all behaviour comes from the native libraries. inet_addr can turn a dotted IPv4 string
 * into the uint address form that StartUdpX takes as dwIpAddr.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;
using System.Net.NetworkInformation;

namespace Zalleren.Net2.TelbenorReaderComms
{
	/// <summary>
	/// Holder for 'unsafe' native methods.
	/// </summary>
	internal static class UnsafeNativeMethods
	{
		[DllImport("telbeNorAssemblies/SBPCCOMM.DLL")]
		public extern static void EndX();

		[DllImport("telbeNorAssemblies/SBPCCOMM.DLL")]
		public extern static void SetMachineIDX(uint dwMachineId);

		[DllImport("telbeNorAssemblies/SBPCCOMM.DLL")]
		public extern static bool StartUdpX(uint dwIpAddr,ushort wPort,uint dwPassword);
		
		[DllImport("telbeNorAssemblies/SBPCCOMM.DLL")]
		public extern static int SendCommandX(uint wCmd, uint wInParam, uint dwTransSize);
		
		/// <summary>
		/// Pointer parameters make callers use unsafe code and pass fixed or stack memory that
		/// stays put for the whole call.
		/// </summary>
		[DllImport("telbeNorAssemblies/SBPCCOMM.DLL")]
		public extern unsafe static int RecExeResultX(Int16* pwResult,UInt32* pdwOutParam );
		
		/// <summary>
		/// A C# char is two bytes, so the native side receives 16-bit elements through this raw
		/// pointer.
		/// </summary>
		[DllImport("telbeNorAssemblies/SBPCCOMM.DLL")]
		public extern unsafe static int RecDataX(char* pData, UInt32 dwSize);
		
		[DllImport("telbeNorAssemblies/SBPCCOMM.DLL")]
		public extern unsafe static int RecBigDataX(char* pData, UInt32 dwSize);
		
		[DllImport("telbeNorAssemblies/SBPCCOMM.DLL")]
		public extern unsafe static int SendDataX( char* pData, uint dwSize);
		
		[DllImport("telbeNorAssemblies/SBPCCOMM.DLL")]
		public extern unsafe static int SendBigDataX( char* pData, uint dwSize);
				
		[DllImport("telbeNorAssemblies/SBPCCOMM.DLL")]
		public extern static ulong GetLastErrorX();

		[DllImport("kernel32.dll")]
		public extern static void CopyMemory(IntPtr destination, IntPtr source, uint length);
		
		[DllImport("kernel32.dll")]
		public extern static uint WinExec(String lpCmdLine, uint uCmdShow);
		
		/// <summary>
		/// CharSet.Ansi marshals the string as single-byte ANSI text.
		/// </summary>
		[DllImport("Ws2_32.dll", CharSet=CharSet.Ansi)]
		public extern static uint inet_addr(string cp);

		/// <summary>
		/// The card type and serial number come back through the out parameters.
		/// </summary>
		[DllImport("HIDPC.dll")]
		public extern static int ReadCardTypeAndSerialNumber(int nComNumber, int nTimeout, out int pnCardType, out UInt64 pnCardCsn);

		[DllImport("HIDPC.dll")]
		public extern static int WriteFingerprintTemplate(int nComNumber, int nTimeout, out int pnCardType, out UInt64 pnCardCsn, IntPtr FpTemplate1, IntPtr FpTemplate2);

		[DllImport("HIDPC.dll")]
		public extern static int EraseFingerprintTemplate(int nComNumber, int nTimeout, out int pnCardType, out UInt64 pnCardCsn);
	}
}
