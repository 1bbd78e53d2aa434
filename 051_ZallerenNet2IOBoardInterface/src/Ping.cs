/*
 * Sends one ICMP echo request to a host over a raw IPv4 socket and waits for a reply. It builds
 * the packet as 8 header bytes plus 32 bytes of '#', and serializes it twice: once with a zero
 * checksum field to get the checksum words, then again with the computed checksum for sending. If
 * the host can't be resolved or the packet can't be built, it logs a warning and returns normally;
 * a receive error or a reply wait of over a second throws HWInaccessibleException.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;

namespace Zalleren.Net2.IOBoardInterface
{

	/// <summary>
	/// Sends an ICMP echo request to a host and waits for its reply.
	/// </summary>
	internal class Ping
	{
		private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public static void PingHost(string host)
		{
			IPHostEntry hostEntry;
			int bytesCount = 0;
			int startTime = 0;
			int elapsed = 0;

			// The using block disposes the socket on every path, including early returns and
			// throws.
			using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Raw, ProtocolType.Icmp))
			{
				try
				{
					hostEntry = Dns.GetHostEntry(host);
				}
				catch (Exception)
				{
					logger.Warn("Ping failed, the host could not be resolved.");
					return;
				}

				// Only the first resolved IPv4 address is pinged, since the socket is IPv4; a host
				// with no IPv4 address makes the constructor throw.
				EndPoint remoteEndPoint = new IPEndPoint(Array.Find(hostEntry.AddressList, a => a.AddressFamily == AddressFamily.InterNetwork), 0);
				// ReceiveFrom overwrites this by reference with the address the reply came from.
				EndPoint localEndPoint = new IPEndPoint(IPAddress.Any, 0);

				int packetSize = 0;
				IcmpPacket packet = new IcmpPacket();
				// Type 8 with code 0 is an ICMP echo request; the checksum field must be zero
				// while the checksum is being computed.
				packet.Type = 8;
				packet.SubCode = 0;
				packet.CheckSum = UInt16.Parse("0");
				packet.Identifier = UInt16.Parse("1");
				packet.SequenceNumber = UInt16.Parse("0");
				int pingDataSize = 32;
				packet.Data = new byte[pingDataSize];
				for (int dataIndex = 0; dataIndex < pingDataSize; dataIndex++)
				{
					packet.Data[dataIndex] = (byte)'#';
				}

				// 8 header bytes (type 1, code 1, checksum 2, identifier 2, sequence 2) plus 32
				// data bytes make 40.
				packetSize = pingDataSize + 8;
				byte[] checksumSource = new byte[packetSize];
				int serializedSize = Serialize(packet, checksumSource, packetSize, pingDataSize);
				if (serializedSize == -1)
				{
					logger.Warn("Ping failed, the packet could not be built.");
					return;
				}

				// Rounds the byte count up to 16-bit words: 40 bytes give 20 words.
				int checksumLength = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(serializedSize) / 2.0));
				UInt16[] checksumBuffer = new UInt16[checksumLength];
				int offset = 0;
				for (int wordIndex = 0; wordIndex < checksumLength; wordIndex++)
				{
					// Words are read in machine byte order and written back the same way, and a
					// ones'-complement sum keeps its meaning under a consistent byte swap.
					checksumBuffer[wordIndex] = BitConverter.ToUInt16(checksumSource, offset);
					offset += 2;
				}
				packet.CheckSum = checksum(checksumBuffer, checksumLength);

				byte[] sendBuffer = new byte[packetSize];
				serializedSize = Serialize(packet, sendBuffer, packetSize, pingDataSize);
				if (serializedSize == -1)
				{
					logger.Warn("Ping failed, the packet could not be built.");
					return;
				}

				startTime = Environment.TickCount;
				// Both timeouts are 1000 ms; a receive timeout surfaces as the SocketException
				// below.
				socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, 1000);
				socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 1000);
				if ((bytesCount = socket.SendTo(sendBuffer, packetSize, SocketFlags.None, remoteEndPoint)) == -1)
				{
					logger.Warn("Ping failed, the packet could not be sent.");
				}

				// The first read returning any bytes ends the loop; its contents are not checked
				// against the request.
				byte[] receiveBuffer = new byte[256];
				bytesCount = 0;
				bool received = false;
				while (!received)
				{
					try
					{
						bytesCount = socket.ReceiveFrom(receiveBuffer, 256, SocketFlags.None, ref localEndPoint);
					}
					catch (SocketException ex)
					{
						logger.Error(ex.ToString());
						throw new HWInaccessibleException("No reply was received from " + host);
					}

					// A zero-byte read keeps looping until more than 1000 ms have passed since the
					// send.
					if (bytesCount == -1)
					{
						logger.Warn("Ping failed, the host did not reply.");
						received = true;
					}
					else if (bytesCount > 0)
					{
						elapsed = Environment.TickCount - startTime;
						logger.Debug("Reply from " + remoteEndPoint.ToString() + " in " + elapsed.ToString() + " ms, bytes received: " + bytesCount.ToString());
						received = true;
					}
					else if (Environment.TickCount - startTime > 1000)
					{
						throw new HWInaccessibleException("Ping timed out for " + host);
					}
				}
				socket.Close();
			}
		}

		/// <summary>
		/// Writes type, code, checksum, identifier, sequence and then PingData data bytes, in that
		/// order, into Buffer. It returns the byte count, or -1 if that count differs from
		/// PacketSize.
		/// </summary>
		public static int Serialize(IcmpPacket packet, byte[] Buffer, int PacketSize, int PingData)
		{
			int cnt = 0;
			byte[] typeByte = new byte[1];
			byte[] subCodeByte = new byte[1];
			byte[] identifierByte = new byte[2];
			byte[] sequenceNumberByte = new byte[2];
			byte[] checksumByte = new byte[2];

			typeByte[0] = packet.Type;
			subCodeByte[0] = packet.SubCode;
			// BitConverter uses machine byte order, so the checksum bytes go out in the same order
			// they were read in.
			checksumByte = BitConverter.GetBytes(packet.CheckSum);
			identifierByte = BitConverter.GetBytes(packet.Identifier);
			sequenceNumberByte = BitConverter.GetBytes(packet.SequenceNumber);

			Array.Copy(typeByte, 0, Buffer, cnt, typeByte.Length);
			cnt += typeByte.Length;

			Array.Copy(subCodeByte, 0, Buffer, cnt, subCodeByte.Length);
			cnt += subCodeByte.Length;

			Array.Copy(checksumByte, 0, Buffer, cnt, checksumByte.Length);
			cnt += checksumByte.Length;

			Array.Copy(identifierByte, 0, Buffer, cnt, identifierByte.Length);
			cnt += identifierByte.Length;

			Array.Copy(sequenceNumberByte, 0, Buffer, cnt, sequenceNumberByte.Length);
			cnt += sequenceNumberByte.Length;

			Array.Copy(packet.Data, 0, Buffer, cnt, PingData);
			cnt += PingData;

			if (cnt != PacketSize)
				return -1;

			return cnt;
		}

		// define the checksum function required
		public static UInt16 checksum(UInt16[] buffer, int size)
		{
			// Adds the words into 32 bits, folds the carries back into the low 16 bits and returns
			// the complement. For a sum of 0x1FFFE, the fold gives 0xFFFF and the result is
			// 0x0000.
			Int32 cksum = 0;
			int counter = 0;

			while (size > 0)
			{
				cksum += Convert.ToInt32(buffer[counter]);
				counter++;
				size--;
			}

			cksum = (cksum >> 16) + (cksum & 0xffff);
			// The second fold takes any carry from the first one. For a sum of 0x2FFFF, the first
			// fold gives 0x10001, the second gives 0x10002, the UInt16 cast keeps 0x0002, and the
			// result is 0xFFFD.
			cksum += (cksum >> 16);
			return (UInt16)(~cksum);
		}
	}

	/// <summary>
	/// Class for storing values of an ICMP packed
	/// </summary>
	public class IcmpPacket
	{
		///<summary>
		/// Type
		///</summary>
		public byte Type;

		///<summary>
		/// Sub code
		/// </summary>
		public byte SubCode;

		///<summary>
		/// Checksum value (should be 0)
		/// </summary>
		public UInt16 CheckSum;

		///<summary>
		/// Identifier
		/// </summary>
		public UInt16 Identifier;

		///<summary>
		/// Sequence ID
		/// </summary>
		public UInt16 SequenceNumber;

		///<summary>
		/// ICMP Data
		/// </summary>
		public byte[] Data;
	}
}
