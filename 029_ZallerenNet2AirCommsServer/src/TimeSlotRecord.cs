/*
 * Holds one 10-byte time-slot record and converts it to and from its byte layout through
 * ConvertUtil, with the next-record link and Flags sharing index 3. It also removes a matching
 * slot from an array by moving the last element's values into its place.
 */
using System;
using System.Collections.Generic;

namespace Zalleren.Net2.AirCommsServer
{
	/*
		Time slot Record structure (10 bytes)

		   4 byte next record 
		   1 byte Flags
		   2 byte Day
		   2 byte START
		   2 byte End
	*/

	public class TimeSlotRecord : IRecord
	{

		public uint NextRecord;
		public byte Flags;
		/// <summary>
		/// Not part of the byte layout, so the byte conversions leave it untouched.
		/// </summary>
		public UInt16 TimeZone;
		public UInt16 Day;
		public UInt16 START;
		public UInt16 End;

		public TimeSlotRecord()
		{
			Flags = 42;
			NextRecord = 0x1FFFFFFF;
		}

		/// <summary>
		/// Convert.ToUInt16 throws OverflowException for any argument below 0 or above 65535.
		/// </summary>
		public TimeSlotRecord(Int32 tzone, Int32 vday, Int32 vstart, Int32 vend)
		{
			TimeZone = Convert.ToUInt16(tzone);
			Day = Convert.ToUInt16(vday);
			START = Convert.ToUInt16(vstart);
			End = Convert.ToUInt16(vend);
			Flags = 42;
			NextRecord = 0x1FFFFFFF;
		}

		#region IRecord Members

		public RecordType Type
		{
			get { return RecordType.rtAirTimeSlots; }
		}


		public void SetFromByteArray(byte[] value)
		{
			NextRecord = (ConvertUtil.ToUInt32(value, 0) & 0x1FFFFFFF);

			Day = ConvertUtil.ToUInt16(value, 4);
			Flags = value[3];
			START = ConvertUtil.ToUInt16(value, 6);

			End = ConvertUtil.ToUInt16(value, 8);
		}

		public byte[] ToByteArray()
		{
			byte[] bytes = new byte[10];

			ConvertUtil.ToByteArray(NextRecord).CopyTo(bytes, 0);

			ConvertUtil.ToByteArray(Day).CopyTo(bytes, 4);
			// Written after NextRecord is copied, so Flags replaces whatever NextRecord put at
			// index 3.
			bytes[3] = Flags;
			ConvertUtil.ToByteArray(START).CopyTo(bytes, 6);

			ConvertUtil.ToByteArray(End).CopyTo(bytes, 8);

			return bytes;
		}

		#endregion

		/// <summary>
		/// Removes the first element whose TimeZone, Day, START and End all match, returning false
		/// on no match or an empty array; with five slots and a match at index 1, index 1 takes
		/// slot 4's values and the array shrinks to four.
		/// </summary>
		public bool FindAndDeleteInArrayArray(ref TimeSlotRecord[] arrayTimeSlots)
		{
			for (int aa = 0; aa < arrayTimeSlots.Length; aa++)
			{
				if (arrayTimeSlots[aa].TimeZone == this.TimeZone)
				{
					if (arrayTimeSlots[aa].Day == this.Day)
					{
						if (arrayTimeSlots[aa].START == this.START)
						{
							if (arrayTimeSlots[aa].End == this.End)
							{
								arrayTimeSlots[aa].SetFromByteArray(arrayTimeSlots[arrayTimeSlots.Length - 1].ToByteArray());

								// Needed because the byte round trip above does not carry
								// TimeZone.
								arrayTimeSlots[aa].TimeZone = arrayTimeSlots[arrayTimeSlots.Length - 1].TimeZone;

								Array.Resize(ref arrayTimeSlots, arrayTimeSlots.Length - 1);

								return true;
							}
						}
					}
				}
			}
			return false;
		}
	}
}
