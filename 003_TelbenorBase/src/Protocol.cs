using System;
using System.Runtime.InteropServices;

namespace Telbenor.Base
{
	/// <summary>
	/// Packets of the terminal's TCP protocol. The sizes are the ones DeviceConnection reads: a
	/// command and a result are 14 bytes, an acknowledge 8, a data packet its payload plus 6. Every
	/// packet starts with a 2-byte start code and the device id and ends with a 2-byte sum of the
	/// bytes before it; all numbers are little-endian.
	/// </summary>
	public static class Protocol
	{
		public const ushort CMD_START = 0xAA55;
		public const ushort ACK_START = 0x55AA;
		public const ushort RESULT_START = 0xA55A;
		public const ushort DATA_START = 0x5AA5;

		public enum CMDNUM : ushort
		{
			CMD_HANDSHAKE = 0x01,
			CMD_CHECK_LIVE,
			CMD_OPEN,
			CMD_CLOSE,
			CMD_RESTART,
			CMD_DEV_TIME_GET,
			CMD_DEV_TIME_SET,
			CMD_CAPTURE_IMG = 0x10,
			CMD_IMGRAW_GET,
			CMD_I256_GET,
			CMD_I256_PUT,
			CMD_IMAGE256_IDENTIFY,
			CMD_IMAGE256_VERIFY,
			CMD_LASTSPOOF,
			CMD_TRIGGER,
			CMD_ENROLL_START = 0x20,
			CMD_ENROLL_START_CARD,
			CMD_ENROLL_NTH,
			CMD_ENROLL_END,
			CMD_ENROLL_END_CARD,
			CMD_DELETE,
			CMD_DELETE_ALL,
			CMD_TEMPLATE_ENROLL = 0x30,
			CMD_TEMPLATE_IDENTIFY,
			CMD_TEMPLATE_VERIFY,
			CMD_TEMPLATE_I_READ,
			CMD_TEMPLATE_I_WRITE,
			CMD_ENUM_ALL = 0x40,
			CMD_ENUM_1_READ,
			CMD_ENUM_1_WRITE,
			CMD_ENUM_ENROLLED_CNT,
			CMD_ENUM_SEARCH_POS,
			CMD_ENUM_CHECK_POS,
			CMD_ENUM_SEARCH_ID,
			CMD_ENUM_CHECK_ID,
			CMD_GET_ALL_IDS,
			CMD_SEND_WIEGAND = 0x50,
			CMD_GET_DENIED_WIEGAND,
			CMD_SET_DENIED_WIEGAND,
			CMD_CLIENTCMD_SEND,
			CMD_DUAL_CARD_WRITE,
			CMD_DUAL_CARD_READ,
			CMD_LOG_GET_COUNT = 0x60,
			CMD_LOG_DELETE_ALL,
			CMD_REDFLAG_COMMIT = 0x70,
			CMD_REDFLAG_GET,
			CMD_REDFLAG_REMOVE
		}

		/// <summary>
		/// Commands sent to the terminal's interface board through CMD_CLIENTCMD_SEND.
		/// </summary>
		public enum HWCommand
		{
			CMD_BEEP_OUT = 0x100,
			CMD_ON_BEEP_OUT = 0x200
		}

		public enum FP_INTERFACE : ushort
		{
			CMD_LED_CONTROL = 0x80,
			CMD_BEEP_CONTROL
		}

		public enum EnrollType : uint
		{
			EnrollType_Normal = 0
		}

		/// <summary>
		/// One 8-byte enumeration entry: who owns a template slot and whether it is in use.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct FP_ENUMERATE
		{
			public int ID;
			public byte FingerNum;
			public byte Manager;
			public byte Reserved;
			public byte Valid;
		}

		public class CMDPKT
		{
			public ushort DeviceID;
			public ushort Command;
			public ushort ShortParam;
			public uint LongParam;

			public CMDPKT()
			{
			}

			public CMDPKT(ushort deviceID, ushort command, ushort shortParam, uint longParam)
			{
				DeviceID = deviceID;
				Command = command;
				ShortParam = shortParam;
				LongParam = longParam;
			}

			public byte[] Serialize()
			{
				byte[] data = new byte[14];
				PutHead(data, CMD_START, DeviceID);
				PutShort(data, 4, Command);
				PutShort(data, 6, ShortParam);
				PutLong(data, 8, LongParam);
				PutSum(data);
				return data;
			}

			public bool Deserialize(byte[] data, ushort deviceID)
			{
				if (!CheckFrame(data, 14, CMD_START, deviceID))
					return false;
				DeviceID = deviceID;
				Command = GetShort(data, 4);
				ShortParam = GetShort(data, 6);
				LongParam = GetLong(data, 8);
				return true;
			}
		}

		/// <summary>
		/// The terminal's answer to a command: 1 accepted, 2 refused.
		/// </summary>
		public class ACKPKT
		{
			public ushort DeviceID;
			public ushort Acknowledge;

			public byte[] Serialize()
			{
				byte[] data = new byte[8];
				PutHead(data, ACK_START, DeviceID);
				PutShort(data, 4, Acknowledge);
				PutSum(data);
				return data;
			}

			public bool Deserialize(byte[] data, ushort deviceID)
			{
				if (!CheckFrame(data, 8, ACK_START, deviceID))
					return false;
				DeviceID = deviceID;
				Acknowledge = GetShort(data, 4);
				return true;
			}
		}

		/// <summary>
		/// The outcome of a command: a short result (0 or a negative error) and a long result.
		/// </summary>
		public class RESULTPKT
		{
			public ushort DeviceID;
			public ushort Command;
			public ushort ShortResult;
			public uint LongResult;

			public byte[] Serialize()
			{
				byte[] data = new byte[14];
				PutHead(data, RESULT_START, DeviceID);
				PutShort(data, 4, Command);
				PutShort(data, 6, ShortResult);
				PutLong(data, 8, LongResult);
				PutSum(data);
				return data;
			}

			public bool Deserialize(byte[] data, ushort deviceID)
			{
				if (!CheckFrame(data, 14, RESULT_START, deviceID))
					return false;
				DeviceID = deviceID;
				Command = GetShort(data, 4);
				ShortResult = GetShort(data, 6);
				LongResult = GetLong(data, 8);
				return true;
			}
		}

		public static byte[] WrapSmallData(byte[] data, ushort deviceID)
		{
			byte[] wrapped = new byte[data.Length + 6];
			PutHead(wrapped, DATA_START, deviceID);
			Array.Copy(data, 0, wrapped, 4, data.Length);
			PutSum(wrapped);
			return wrapped;
		}

		/// <summary>
		/// Returns the payload, or null when the frame is not a data packet from deviceID.
		/// </summary>
		public static byte[] UnwrapSmallData(byte[] wrappedData, ushort deviceID)
		{
			if (wrappedData.Length < 6 || !CheckFrame(wrappedData, wrappedData.Length, DATA_START, deviceID))
				return null;
			byte[] data = new byte[wrappedData.Length - 6];
			Array.Copy(wrappedData, 4, data, 0, data.Length);
			return data;
		}

		private static void PutHead(byte[] data, ushort start, ushort deviceID)
		{
			PutShort(data, 0, start);
			PutShort(data, 2, deviceID);
		}

		private static void PutShort(byte[] data, int pos, ushort value)
		{
			data[pos] = (byte)value;
			data[pos + 1] = (byte)(value >> 8);
		}

		private static void PutLong(byte[] data, int pos, uint value)
		{
			PutShort(data, pos, (ushort)value);
			PutShort(data, pos + 2, (ushort)(value >> 16));
		}

		private static ushort GetShort(byte[] data, int pos)
		{
			return (ushort)(data[pos] | (data[pos + 1] << 8));
		}

		private static uint GetLong(byte[] data, int pos)
		{
			return GetShort(data, pos) | ((uint)GetShort(data, pos + 2) << 16);
		}

		private static ushort Sum(byte[] data, int count)
		{
			ushort sum = 0;
			for (int i = 0; i < count; i++)
				sum += data[i];
			return sum;
		}

		private static void PutSum(byte[] data)
		{
			PutShort(data, data.Length - 2, Sum(data, data.Length - 2));
		}

		private static bool CheckFrame(byte[] data, int length, ushort start, ushort deviceID)
		{
			return data != null && data.Length == length && GetShort(data, 0) == start && GetShort(data, 2) == deviceID
				&& GetShort(data, length - 2) == Sum(data, length - 2);
		}
	}
}
