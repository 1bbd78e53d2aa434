/*
 * Wraps the commands of one fingerprint device reached through a single DeviceConnection, and
 * keeps shared buffers for the user table, one template and two images. Most methods call
 * Conn.SimpleOperation, which sends a command and reads its result packet. A negative result stops
 * the method. Otherwise a data phase may follow through RecvSmallData/RecvBigData or
 * SendSmallData/SendBigData, and uploads then read a second result through SimpleRecvResult.
 * Callers fill gFpTemplate or gImg256 before an upload and read those fields after a download, so
 * calls that share a buffer must not interleave. Details of the last reply stay in
 * Conn.LastShortResult and Conn.LastLongResult.
 */
using System;

namespace Telbenor.Base
{
	public class Commands
	{
		/// <summary>
		/// Connection used by every command. Template_Enrollment swaps it for the duration of its
		/// loop and restores it before each return.
		/// </summary>
		public DeviceConnection Conn;
		/// <summary>
		/// One record per device position, indexed by position. EnumerateAll fills the whole array,
		/// and EnumerateOneRead/EnumerateOneWrite move one entry as 8 bytes on the wire.
		/// </summary>
		public Protocol.FP_ENUMERATE[] gFpEnumerate;
		/// <summary>
		/// Template buffer of 1404 bytes that the template upload commands send. TemplateIndexRead
		/// replaces it with a new array.
		/// </summary>
		public byte[] gFpTemplate;
		/// <summary>
		/// ImageRawGet replaces this with a new array of 98560 or 108800 bytes.
		/// </summary>
		public byte[] gImgRaw;
		/// <summary>
		/// Used by Image256Get and Image256Put. Full_Enrollment points it at the caller's scan
		/// arrays.
		/// </summary>
		public byte[] gImg256;

		/// <summary>
		/// Size of the user table. It also caps the counts that EnumCheckID and GetAllIDs accept
		/// from the device.
		/// </summary>
		public int FP_MAX_USERS = 50000;
		public int MAX_ALOG_COUNT = 200000;

		public Commands(int _FP_MAX_USERS, int _MAX_ALOG_COUNT, DeviceConnection _Conn)
		{
			FP_MAX_USERS = _FP_MAX_USERS;
			MAX_ALOG_COUNT = _MAX_ALOG_COUNT;
			Conn = _Conn;
			// One entry per user slot, which matches the 8*FP_MAX_USERS bytes that EnumerateAll
			// reads.
			gFpEnumerate = new Protocol.FP_ENUMERATE[FP_MAX_USERS];
			gFpTemplate = new byte[1404];
			gImgRaw = new byte[108800];
			gImg256 = new byte[65536];
		}

		public bool CheckLive()
		{
			// Only sends the command and checks its acknowledgement; no result packet is read. The
			// return is true when the device acknowledged with 1.
			return Conn.SendCommand((ushort)Protocol.CMDNUM.CMD_CHECK_LIVE, 0, 0);
		}
	
		private static byte[] GetBytes(string str)
		{
			byte[] bytes = new byte[str.Length * sizeof(char)];
			System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
			return bytes;
		}

		public int EnumerateOneRead(int nPos)
		{
			// Only negative results stop here, so a positive short result still goes on to the
			// data phase. The device then sends one 8-byte record, which is copied into
			// gFpEnumerate[nPos].
			int err = Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_ENUM_1_READ, (ushort)nPos);
			if (err < 0) return err;
			
			byte[] data;
			if (!Conn.RecvSmallData(out data, 8))
				return Conn.LastShortResult;
			
			RawSerializer<Protocol.FP_ENUMERATE>.RawDeserialize(gFpEnumerate, data, nPos, 1);
			return 0;
		}

		public int EnumerateOneWrite(int nPos)
		{
			int err = Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_ENUM_1_WRITE, (ushort)nPos);
			if (err < 0) return err;

			// Serializes only gFpEnumerate[nPos] and sends it as one small packet. The device's
			// second result is what the method returns.
			byte[] data = RawSerializer<Protocol.FP_ENUMERATE>.RawSerialize(gFpEnumerate, nPos, 1);
			if (!Conn.SendSmallData(data))
				return Conn.LastShortResult;
			
			return Conn.SimpleRecvResult();
		}

		public int Trigger(int channel)
		{
			return Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_TRIGGER, 0, (uint)channel);
		}

		public int LastSpoof(out uint lastSpoof)
		{
			// 0xFFFFFFFF stays in lastSpoof when the command fails. On success lastSpoof receives
			// the long result of the reply.
			lastSpoof = 0xFFFFFFFF;
			int err = Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_LASTSPOOF);
			if (err < 0) return err;

			lastSpoof = Conn.LastLongResult;
			return err;
		}

		/// <summary>
		/// One capture on all channels with no wait on the terminal; the caller retries.
		/// </summary>
		public int CaptureImg()
		{
			return CaptureImg(0, 0);
		}

		public int CaptureImg(int channel, int timeout)
		{
			// The timeout travels as the short parameter and the channel as the long one, so 0, 0
			// asks for all channels with no wait.
			return Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_CAPTURE_IMG, (ushort)timeout, (uint)channel);
		}

		
		public int ImageRawGet()
		{
			int err = Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_IMGRAW_GET);
			if (err < 0) return err;
			
			// The long result of the reply gives the image size: 98560 selects that length, and
			// any other value selects 108800. RecvBigData swaps in a new array either way, and
			// that array is only partly filled if the receive fails.
			if (Conn.LastLongResult == 98560)
			{
				if (!Conn.RecvBigData(out gImgRaw, 98560))
					return Conn.LastShortResult;
			}
			else
			{
				if (!Conn.RecvBigData(out gImgRaw, 108800))
					return Conn.LastShortResult;
			}
			return 0;
		}

		public int Image256Get()
		{
			int err = Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_I256_GET);
			if (err < 0) return err;
			
			if (!Conn.RecvBigData(out gImg256, 65536))
				return Conn.LastShortResult;

			return 0;
		}

		public int Image256Put()
		{
			int err = Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_I256_PUT);
			if (err < 0) return err;

			if (!Conn.SendBigData(gImg256))
				return Conn.LastShortResult;
			
			return Conn.SimpleRecvResult();
		}

		public int Scan256Put(byte[] image)
		{
			// Same exchange as Image256Put, but it uploads the caller's array and leaves gImg256
			// untouched.
			int err = Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_I256_PUT);
			if (err < 0) return err;

			if (!Conn.SendBigData(image))
				return Conn.LastShortResult;
			
			return Conn.SimpleRecvResult();
		}

		public int TemplateEnroll(int nPos)
		{
			// Stores gFpTemplate at position nPos in this order: command, template in 1020-byte
			// chunks, then a second result. For example, 1404 bytes go out as 1020 and then 384.
			int err = Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_TEMPLATE_ENROLL, (ushort)nPos);
			if (err < 0) return err;

			if (!Conn.SendBigData(gFpTemplate))
				return Conn.LastShortResult;
			
			return Conn.SimpleRecvResult();
		}

		public int TemplateIdentify()
		{
			int err = Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_TEMPLATE_IDENTIFY);
			if (err < 0) return err;

			if (!Conn.SendBigData(gFpTemplate))
				return Conn.LastShortResult;

			return Conn.SimpleRecvResult();
		}

		public int EnumerateAll()
		{
			int err = Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_ENUM_ALL);
			if (err < 0)
				return err;
			
			byte[] data;
			// One 8-byte record per slot: 50000 users means 400000 bytes, received as 392 full
			// chunks and one chunk of 160 bytes.
			if (!Conn.RecvBigData(out data, 8 * FP_MAX_USERS))
				return Conn.LastShortResult;
			
			RawSerializer<Protocol.FP_ENUMERATE>.RawDeserialize(gFpEnumerate, data);
			return 0;
		}

		public int Open()
		{
			return Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_OPEN);
		}

		public int Close()
		{
			return Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_CLOSE);
		}

		public int SendWiegand(uint dwId)
		{
			return Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_SEND_WIEGAND, 0, dwId);
		}

		public int GetDeniedWiegand()
		{
			return Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_GET_DENIED_WIEGAND);
		}

		public int LedBeepOut(int nType, int channel, bool lon)
		{
			// The hardware code is a base value plus nType, and lon picks the CMD_ON_BEEP_OUT base
			// instead of CMD_BEEP_OUT. It goes out through CMD_CLIENTCMD_SEND with the channel as
			// the short parameter.
			int dwParam = (int)Protocol.HWCommand.CMD_BEEP_OUT + nType;
			if (lon)
				dwParam = (int)Protocol.HWCommand.CMD_ON_BEEP_OUT + nType;
			return Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_CLIENTCMD_SEND, (ushort)channel, (uint)dwParam);
		}

		public int LedOut(int channel, int nType, int nCount, int nInterval)
		{
			// Packs channel and type as nType + channel*3, and count and interval as nCount +
			// nInterval*65536, so the interval sits in the upper 16 bits. For example, channel 1,
			// type 2, count 3 and interval 10 give 5 and 655363.
			return Conn.SimpleOperation((ushort)Protocol.FP_INTERFACE.CMD_LED_CONTROL, (ushort)(nType + channel * 3),
			                            (uint)(nCount + nInterval * 65536));
		}

		public int BeepOut(int channel, int nType)
		{
			return Conn.SimpleOperation((ushort)Protocol.FP_INTERFACE.CMD_BEEP_CONTROL, (ushort)nType, (uint)channel);
		}

		public int SetDeniedWiegand(bool bEnable, uint dwId)
		{
			// bEnable becomes 1 or 0 in the short parameter, and dwId goes in the long parameter.
			return Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_SET_DENIED_WIEGAND, (ushort)(bEnable ? 1 : 0), dwId);
		}

		public int TemplateIndexWrite(int nPos)
		{
			int err = Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_TEMPLATE_I_WRITE, (ushort)nPos);
			if (err < 0) return err;
			
			if (!Conn.SendBigData(gFpTemplate))
				return Conn.LastShortResult;
			
			return Conn.SimpleRecvResult();
		}

		public int TemplateVerify(int nPos)
		{
			int err = Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_TEMPLATE_VERIFY, (ushort)nPos);
			if (err < 0) return err;

			if (!Conn.SendBigData(gFpTemplate))
				return Conn.LastShortResult;
			
			return Conn.SimpleRecvResult();
		}

		public int Template_Enrollment(string[] IP_Addr, string[] port, int index, byte[] template, int ID)
		{
			// Any template that is not exactly 1404 bytes returns -1 before any connection is
			// touched.
			if (template.Length != 1404)
				return -1;

			int requestedIndex = index;
			// Each loop pass points Conn at a new per-device connection so that the member
			// commands run against it. mainConn is put back before every return.
			DeviceConnection mainConn = Conn;
			for (int i = 0; i < IP_Addr.Length; i++)
			{
				DeviceConnection mConn = new DeviceConnection();
				mConn.Conn.Connect(IP_Addr[i], int.Parse(port[i]));
				mConn.Conn.SendBufferSize = 1024 + 2;
				mConn.Conn.ReceiveBufferSize = 1024 + 2;
				mConn.Conn.NoDelay = true;
				mConn.Conn.ReceiveTimeout = 5000;
				mConn.Conn.SendTimeout = 5000;
				Conn = mConn;

				// Only the first device picks a free position, and only when the caller passed 0.
				// Its long result becomes the index used on every later device.
				if (i == 0 && index == 0)
				{
					if (EnumSearchPos() != 0)
					{
						Conn = mainConn;
						return mConn.LastShortResult;
					}
					index = (int)Conn.LastLongResult;
				}
				gFpTemplate = template;
				if (TemplateEnroll(index) != 0)
				{
					Conn = mainConn;
					return mConn.LastShortResult;
				}
				
				// The ID goes into the local table entry for that position and is then written
				// back to the current device.
				gFpEnumerate[index].ID = ID;
				EnumerateOneWrite(index);

				mConn.Conn.Close();
			}
			Conn = mainConn;
			// A caller who passed 0 gets the chosen position back; otherwise success returns 0.
			if (requestedIndex == 0)
				return index;
			
			return 0;
		}

		public int Full_Enrollment(int index, byte[] scan1, byte[] scan2, int ID)
		{
			// A missing scan returns -106 before any command is sent.
			if (scan1 == null || scan2 == null)
				return -106;

			int requestedIndex = index;
			// Index 0 asks the device for a free position, which arrives as the long result of
			// EnumSearchPos.
			if (index == 0)
			{
				if (EnumSearchPos() != 0)
					return Conn.LastShortResult;
				index = (int)Conn.LastLongResult;
			}
			
			// The slot is deleted and then checked before the enrollment sequence runs. The
			// sequence is start, upload scan1 as sample 1, upload scan2 as sample 2, end. Any
			// nonzero step aborts with the connection's last short result.
			if (Delete(index) != 0)
				return Conn.LastShortResult;
			
			if (EnumCheckPos(index) != 0)
				return Conn.LastShortResult;
			
			if (EnrollStart(index) != 0)
				return Conn.LastShortResult;

			// gImg256 now references the caller's array rather than a copy, and it still points at
			// scan2 afterwards.
			gImg256 = scan1;
			if (Image256Put() != 0)
				return Conn.LastShortResult;
			
			if (EnrollNth(1) != 0)
				return Conn.LastShortResult;
			
			gImg256 = scan2;
			if (Image256Put() != 0)
				return Conn.LastShortResult;
			
			if (EnrollNth(2) != 0)
				return Conn.LastShortResult;
			
			if (EnrollEnd() != 0)
				return Conn.LastShortResult;
			
			gFpEnumerate[index].ID = ID;
			EnumerateOneWrite(index);

			if (requestedIndex == 0)
				return index;
			return 0;
		}

		public int TemplateIndexRead(int nPos)
		{
			int err = Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_TEMPLATE_I_READ, (ushort)nPos);
			if (err < 0) return err;
			
			// Replaces gFpTemplate with the 1404 bytes read from position nPos.
			if (!Conn.RecvBigData(out gFpTemplate, 1404))
				return Conn.LastShortResult;
			
			return 0;
		}

		public int Delete(int nPos)
		{
			return Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_DELETE, (ushort)nPos);
		}

		public int DeleteAll()
		{
			return Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_DELETE_ALL);
		}

		public int EnrollStart(int nPos)
		{
			// Always requests the normal enrollment type.
			return Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_ENROLL_START, (ushort)nPos, (uint)Protocol.EnrollType.EnrollType_Normal);
		}

		public int EnrollStartCard(int nPos)
		{
			return Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_ENROLL_START_CARD, (ushort)nPos);
		}
		
		public int EnrollNth(int nNth)
		{
			return Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_ENROLL_NTH, (ushort)nNth);
		}
		
		public int EnrollEnd()
		{
			return Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_ENROLL_END);
		}

		public int EnrollEndCard(int Card)
		{
			return Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_ENROLL_END_CARD, (ushort)Card);
		}

		public int Image256Identify()
		{
			return Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_IMAGE256_IDENTIFY);
		}

		public int Image256Verify(int nPos)
		{
			return Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_IMAGE256_VERIFY, (ushort)nPos);
		}

		public int EnumEnrollCount()
		{
			return Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_ENUM_ENROLLED_CNT);
		}

		public int EnumSearchPos()
		{
			return Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_ENUM_SEARCH_POS);
		}

		public int EnumCheckPos(int nPos)
		{
			return Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_ENUM_CHECK_POS, (ushort)nPos);
		}

		public int EnumSearchID()
		{
			return Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_ENUM_SEARCH_ID);
		}
		
		public int EnumCheckID(uint dwId, out ushort[] indices)
		{
			indices = new ushort[0];

			int err = Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_ENUM_CHECK_ID, 0, dwId);
			if (err < 0)
				return err;
			
			// The long result is the number of positions holding dwId. A count above FP_MAX_USERS
			// is rejected with -102.
			if (Conn.LastLongResult > (uint)FP_MAX_USERS)
			{
				Conn.LastShortResult = -102;
				return Conn.LastShortResult;
			}

			byte[] data = new byte[0];
			// Each position arrives as a 2-byte ushort, so a count of 3 reads 6 bytes and yields 3
			// indices. A count of 0 skips the data phase and returns an empty array.
			if (Conn.LastLongResult != 0 && !Conn.RecvBigData(out data, 2 * (int)Conn.LastLongResult))
				return Conn.LastShortResult;

			indices = new ushort[data.Length / 2];
			System.Buffer.BlockCopy(data, 0, indices, 0, data.Length);

			return 0;
		}

		public int SendWiegand(int channel, uint dwId)
		{
			return Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_SEND_WIEGAND, (ushort)channel, dwId);
		}

		public int LogGetCount(out int totalcnt, out int newcnt)
		{
			totalcnt = newcnt = 0;
			int err = Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_LOG_GET_COUNT);
			if (err < 0)
				return err;
			
			// The total comes from the long result, and the new-entry count follows as a separate
			// 4-byte packet.
			totalcnt = (int)Conn.LastLongResult;
			
			byte[] data;
			if (!Conn.RecvSmallData(out data, 4))
				return Conn.LastShortResult;
			
			newcnt = RawSerializer<int>.RawDeserialize(data);
			return 0;
		}
		
		public int DeleteAllLog()
		{
			return Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_LOG_DELETE_ALL);
		}

		public int DeviceTimeGet()
		{
			return Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_DEV_TIME_GET);
		}

		public int DeviceTimeSet()
		{
			// Sends the local clock as converted by Util.RtcGetSecondsForWindows, counted in
			// seconds from the start of two-digit year 0.
			uint dwSeconds = Util.RtcGetSecondsForWindows();
			return Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_DEV_TIME_SET, 0, dwSeconds);
		}

		public int Restart()
		{
			return Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_RESTART);
		}

		public int RedFlagCommit(uint RedFlagUserId)
		{
			return Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_REDFLAG_COMMIT, 0, RedFlagUserId);
		}

		public int RedFlagGet(uint RedFlagVal)
		{
			return Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_REDFLAG_GET, 0, RedFlagVal);
		}

		public int RedFlagRemove(uint RedFlagUserId)
		{
			return Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_REDFLAG_REMOVE, 0, RedFlagUserId);
		}

		public int GetAllIDs(out uint[] ids)
		{
			ids = new uint[0];
			int err = Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_GET_ALL_IDS);
			if (err < 0)
				return err;
			
			if (Conn.LastLongResult > (uint)FP_MAX_USERS)
			{
				Conn.LastShortResult = -102;
				return Conn.LastShortResult;
			}

			byte[] data = new byte[0];
			// Each reported entry takes 8 bytes, which fill two uint slots: a count of 3 reads 24
			// bytes and returns six values. A count of 0 gives an empty array.
			if (Conn.LastLongResult != 0 && !Conn.RecvBigData(out data, 8 * (int)Conn.LastLongResult))
				return Conn.LastShortResult;

			ids = new uint[data.Length / 4];
			System.Buffer.BlockCopy(data, 0, ids, 0, data.Length);

			return 0;
		}

		public int DualCardWrite(int pos, uint cardval)
		{
			return Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_DUAL_CARD_WRITE, (ushort)pos, cardval);
		}

		public int DualCardRead(int pos)
		{
			return Conn.SimpleOperation((ushort)Protocol.CMDNUM.CMD_DUAL_CARD_READ, (ushort)pos);
		}
	}
}
