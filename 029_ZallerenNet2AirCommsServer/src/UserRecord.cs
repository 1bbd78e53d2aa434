/*
 * Holds one 16-byte user record and converts it to and from its byte layout through ConvertUtil.
 * The next-record link sits at 0 with Flags sharing byte 3, the user at 4, activation and expiry
 * at 8 and 10, and the allocated time slot at 12. A cleared flag bit means the state is on.
 */
using System;
using System.Collections.Generic;

namespace Zalleren.Net2.AirCommsServer
{
	public class UserRecord : IRecord
	{

		public uint User;
		public byte Flags;
		public UInt16 ActivationDate;
		public UInt16 ExpiryDate;
		public uint NextRecord;
		public uint AllocTimeSlotRecord;

		/// <summary>
		/// Not stored in the byte layout.
		/// </summary>
		public Boolean NeedsAccess { get; set; }

		public UserRecord()
		{
			User = uint.MaxValue;
			// 42 has bits 0x01 and 0x04 clear, so a new record reports both IsDisabledUser and
			// IsTimeZoneUser as true.
			Flags = 42;
			ActivationDate = 0xFFFF;
			ExpiryDate = 0xFFFF;
			NextRecord = uint.MaxValue;
			AllocTimeSlotRecord = uint.MaxValue;
		}

		public UserRecord(uint user)
		{
			User = user;
			Flags = 42;
			ActivationDate = 0xFFFF;
			ExpiryDate = 0xFFFF;
			NextRecord = uint.MaxValue;
			AllocTimeSlotRecord = uint.MaxValue;
		}

		#region IRecord Members

		public RecordType Type
		{
			get { return RecordType.rtAirUser; }
		}

		/// <summary>
		/// true clears bit 0x01 and false sets it, matching IsDisabledUser; SetTimeZoneUserFlag
		/// does the same with 0x04.
		/// </summary>
		public void SetDisabledFlag(Boolean state)
		{
			if (state == true)
			{
				Flags &= Convert.ToByte(0xFE);
			}
			else
			{
				Flags |= 0x01;
			}
		}
		public void SetTimeZoneUserFlag(Boolean state)
		{
			if (state == true)
			{
				Flags &= Convert.ToByte(0xFB);
			}
			else
			{
				Flags |= 0x04;
			}
		}

		public Boolean IsTimeZoneUser()
		{
			if ((Flags & 0x04) == 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public Boolean IsDisabledUser()
		{
			if ((Flags & 0x01) == 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public void SetFromByteArray(byte[] value)
		{
			// Only 29 bits are kept, so the uint.MaxValue default reads back as 0x1FFFFFFF.
			NextRecord = (ConvertUtil.ToUInt32(value, 0) & 0x1FFFFFFF);
			User = ConvertUtil.ToUInt32(value, 4);
			Flags = value[3];
			ActivationDate = ConvertUtil.ToUInt16(value, 8);
			ExpiryDate = ConvertUtil.ToUInt16(value, 10);
			AllocTimeSlotRecord = ConvertUtil.ToUInt32(value, 12);
		}

		public byte[] ToByteArray()
		{
			byte[] bytes = new byte[16];
			ConvertUtil.ToByteArray(NextRecord).CopyTo(bytes, 0);
			ConvertUtil.ToByteArray(ActivationDate).CopyTo(bytes, 8);
			ConvertUtil.ToByteArray(ExpiryDate).CopyTo(bytes, 10);
			// Assigned after NextRecord is copied, so Flags takes index 3.
			bytes[3] = Flags;

			ConvertUtil.ToByteArray(User).CopyTo(bytes, 4);
			ConvertUtil.ToByteArray(AllocTimeSlotRecord).CopyTo(bytes, 12);

			return bytes;
		}
		#endregion

	}
}
