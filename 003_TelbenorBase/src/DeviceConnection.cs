/*
 * Holds the TCP link to one device and carries out its packet exchange. A command packet is
 * answered by an 8-byte acknowledgement, a result comes as a 14-byte packet, and data moves in
 * wrapped packets of at most 1020 bytes. TcpConnect opens the socket, runs the handshake that must
 * succeed first, and stores the device version. Failures come back as false or a negative int,
 * with a code in LastShortResult: -100 socket, -101 send, -102 receive or bad data, -103 refused.
 * LastLongResult holds the value from the latest result packet.
 */
using System;
using System.Net.Sockets;
using System.Net.NetworkInformation;

namespace Telbenor.Base
{
	public class DeviceConnection
	{
		public TcpClient Conn;

		public int conn_rec_timeout = 10000;
		public int conn_send_timeout = 10000;
		
		/// <summary>
		/// Passed to every packet builder and parser for this device.
		/// </summary>
		public ushort DeviceID;
		/// <summary>
		/// Long result of the handshake, whose bits IsRevision4 and Is50K test.
		/// </summary>
		public uint Version;
		/// <summary>
		/// Either the short result of the last reply, converted through short, or a negative local
		/// error code.
		/// </summary>
		public int LastShortResult;
		public uint LastLongResult;

		private void Read(byte[] arr)
		{
			// Blocks until arr is completely filled, because a stream read may return fewer bytes.
			// A zero-byte read before that closes the connection and throws.
			int bytesRead = 0;
			int nTotalBytesRead = 0;
			while (true)
			{
				if (Conn == null || !Conn.Connected)
					throw new Exception("no conn");
				
				bytesRead = Conn.GetStream().Read(arr, nTotalBytesRead, arr.Length - nTotalBytesRead);
				if (bytesRead > 0)
					nTotalBytesRead += bytesRead;
				
				if (nTotalBytesRead < arr.Length)
				{
					if (bytesRead == 0)
					{
						Conn.Close();
						throw new Exception("Read error!");
					}
					continue; // Failed to read all bytes.
				}
				
				break;
			}
		}

		private void Write(byte[] arr)
		{
			Conn.GetStream().Write(arr, 0, arr.Length);
		}

		public bool TcpConnect(string address, int port, uint password, ushort deviceID)
		{
			try
			{
				if (Conn != null && Conn.Connected)
					Conn.Close();
			}
			catch {}
			
			DeviceID = deviceID;
			Version = 0;

			try
			{
				Conn = new TcpClient();
				Conn.Connect(address, port);                    
				Conn.SendBufferSize = 1020;
				Conn.ReceiveBufferSize = 1020;
				Conn.NoDelay = true;
				Conn.ReceiveTimeout = conn_rec_timeout;
				Conn.SendTimeout = conn_send_timeout;

				// The password travels as the long parameter of the handshake command. A nonzero
				// short result in the reply fails the connect.
				if (!SendCommand((ushort)Protocol.CMDNUM.CMD_HANDSHAKE, 0, password))
					return false;
				if (!RecvResult())
					return false;
				Version = LastLongResult;
				if (LastShortResult != 0)
					return false;
			}
			catch (SocketException e)
			{
				// Only exceptions from connecting reach these handlers, since SendCommand and
				// RecvResult catch their own. A refused connection gives -103, other socket errors
				// -100, and anything else -1.
				if (e.SocketErrorCode == SocketError.ConnectionRefused)
				{
					LastShortResult = -103;
					return false;
				}
				LastShortResult = -100;
				return false;
			}
			catch (Exception)
			{
				LastShortResult = -1;
				return false;
			}
			return true;
		}

		public void Close()
		{
			try
			{
				Conn.Close();
			}
			catch {}
		}

		public bool SendCommand(ushort cmd, ushort shortParam, uint longParam)
		{
			try
			{
				Protocol.CMDPKT pkt = new Protocol.CMDPKT(DeviceID, cmd, shortParam, longParam);
				byte[] data = pkt.Serialize();
				Write(data);

				byte[] readArr = new byte[8];
				Read(readArr);
				Protocol.ACKPKT ack = new Protocol.ACKPKT();
				// An acknowledgement of 1 is success and 2 yields -103. Any other value, or a
				// reply that fails to parse, is thrown into the catch below and reported as -101.
				if (!ack.Deserialize(readArr, DeviceID) || ack.Acknowledge != 1)
				{
					if (ack.Acknowledge == 2)
					{
						LastShortResult = -103;
						return false;
					}

					throw new Exception("SendCommand failed!");
				}
			}
			catch (Exception)
			{
				LastShortResult = -101;
				return false;
			}
	
			return true;
		}

		public bool RecvResult()
		{
			// Both results are cleared first, so a failed read leaves 0 in LastLongResult.
			LastShortResult = 0;
			LastLongResult = 0;
			try
			{
				byte[] readArr = new byte[14];
				Read(readArr);
				Protocol.RESULTPKT pkt = new Protocol.RESULTPKT();
				if (!pkt.Deserialize(readArr, DeviceID))
					throw new Exception("RecvResult failed!");

				// The short cast keeps negative device codes negative in the int field, so 0xFFFF
				// becomes -1.
				LastShortResult = (short)pkt.ShortResult;
				LastLongResult = pkt.LongResult;
			}
			catch (Exception)
			{
				LastShortResult = -102;
				return false;
			}
			
			return true;
		}

		public bool SendSmallData(byte[] data)
		{
			try
			{
				byte[] wrappedData = Protocol.WrapSmallData(data, DeviceID);
				Write(wrappedData);
			}
			catch (Exception)
			{
				LastShortResult = -101;
				return false;
			}
			return true;
		}

		public bool RecvSmallData(out byte[] data, int len)
		{
			data = null;
			// Payloads must be 1 to 1020 bytes, and the frame adds 6 more, so a 1020-byte payload
			// reads 1026 bytes.
			if (len <= 0 || len > 1020)
			{
				LastShortResult = -102;
				return false;
			}

			try
			{
				byte[] wrappedRecvData = new byte[len + 6];
				Read(wrappedRecvData);
				data = Protocol.UnwrapSmallData(wrappedRecvData, DeviceID);
			}
			catch (Exception)
			{
				LastShortResult = -102;
				return false;
			}
			return true;
		}

		public bool SendBigData(byte[] data)
		{
			int startPos = 0;
			int byteLen = 0;
		
			// Splits data into 1020-byte packets. An empty array sends nothing and succeeds.
			while ((byteLen = data.Length - startPos) > 0)
			{
				if (byteLen > 1020)
					byteLen = 1020;

				byte[] chunk = new byte[byteLen];
				Array.Copy(data, startPos, chunk, 0, byteLen);
				if (!SendSmallData(chunk))
				{
					LastShortResult = -101;
					return false;
				}
				startPos += byteLen;
			}
			return true;
		}

		public bool RecvBigData(out byte[] data, int len)
		{
			if (len < 0)
			{
				data = new byte[0];
				LastShortResult = -102;
				return false;
			}
			data = new byte[len];
			int startPos = 0;
			int byteLen = 0;
			
			// Same chunking in reverse, so 98560 bytes arrive as 96 full packets and one of 640. A
			// null unwrapped chunk leaves its part of data zeroed.
			while ((byteLen = len - startPos) > 0)
			{
				if (byteLen > 1020)
					byteLen = 1020;

				byte[] chunk = null;
				if (!RecvSmallData(out chunk, byteLen))
				{
					LastShortResult = -102;
					return false;
				}

				if (chunk == null)
					startPos += byteLen;
				else
				{
					Array.Copy(chunk, 0, data, startPos, byteLen);
					startPos += byteLen;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns the short result of the reply when the command is acknowledged, otherwise the
		/// negative send code.
		/// </summary>
		public int SimpleOperation(ushort cmd, ushort shortParam, uint longParam)
		{
			if (!SendCommand(cmd, shortParam, longParam))
				return LastShortResult;
			
			return SimpleRecvResult();
		}

		public int SimpleOperation(ushort cmd, ushort shortParam)
		{
			return SimpleOperation(cmd, shortParam, 0);
		}

		public int SimpleOperation(ushort cmd)
		{
			return SimpleOperation(cmd, 0);
		}

		public int SimpleRecvResult()
		{
			RecvResult();
			return LastShortResult;
		}

		public bool IsRevision4()
		{
			// Tests bits 8 to 15 of Version for 0x40. Is50K below tests the low byte for 0x50.
			return (Version & 0xFF00) == 0x4000;
		}

		public bool Is50K()
		{
			return (Version & 0xFF) == 0x50;
		}
	}
}
