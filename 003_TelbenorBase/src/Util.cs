/*
 * Helpers for MAC and IPv4 address text, for zero-terminated byte strings, and for a device
 * calendar. The calendar counts days and seconds from the start of two-digit year 0. It treats
 * every year divisible by 4 as a leap year and numbers days from 1. RtcYMD2Days and RtcDays2YMD
 * convert in opposite directions, and the second-based helpers go through them.
 */
using System;

namespace Telbenor.Base
{
	public static class Util
	{
		internal static bool isxdigit(char c)
		{
			// Only digits and uppercase A-F count, which is why MacAddrFromStr upper-cases its
			// input first.
			return (c >= '0' && c <= '9') || (c >= 'A' && c <= 'F');
		}

		internal static int xdigit2i(char c)
		{
			if (c >= '0' && c <= '9')
				return (c - '0');
			return (c - 'A' + 10);
		}

		public static string MacAddr2Str(byte[] byMacAddr)
		{
			return String.Format("{0:X2}-{1:X2}-{2:X2}-{3:X2}-{4:X2}-{5:X2}", byMacAddr[0], byMacAddr[1], byMacAddr[2], byMacAddr[3],
            	byMacAddr[4], byMacAddr[5]);
		}
		
		public static byte[] MacAddrFromStr(string szMacAddr)
		{
			if (szMacAddr.Length != 17)
				return null; // too long or too short
			
			// Appending a dash lets each of the six groups be checked as two hex digits plus a
			// dash, the last group included.
			string paddedMacAddr = szMacAddr + "-";
			paddedMacAddr= paddedMacAddr.ToUpper();
			
			// check format
			for (int i = 0; i < 6; i++)
				if (!isxdigit(paddedMacAddr[i * 3]) || !isxdigit(paddedMacAddr[i * 3 + 1]) || paddedMacAddr[i * 3 + 2] != '-')
					return null;
			
			byte[] mac = new byte[6];
			for (int i = 0; i < 6; i++)
				mac[i] = (byte)(xdigit2i(paddedMacAddr[i * 3]) * 16 + xdigit2i(paddedMacAddr[i * 3 + 1]));

			return mac;
		}

		public static string IpAddr2Str(uint ip)
		{
			return String.Format("{0}.{1}.{2}.{3}", (ip >> 24) & 0xFF, (ip >> 16) & 0xFF, (ip >> 8) & 0xFF, ip & 0xFF);
		}
		
		public static uint IpAddrFromStr(string ip)
		{
			uint ret;
			ret = PInvoke.inet_addr(ip);
			// Reverses the byte order of the value from PInvoke.inet_addr, so the first octet sits
			// in the top byte, the layout IpAddr2Str reads.
			return ((ret >> 24) & 0xFF) + (((ret >> 16) & 0xFF) << 8) + (((ret >> 8) & 0xFF) << 16) + ((ret & 0xFF) << 24);
		}

		public static string StringFromByteArray(byte[] data)
		{
			string s = "";
			foreach (byte b in data)
			{
				// Stops at the first zero byte. Each byte before it becomes one char with the same
				// code.
				if (b == 0)
					break;
				s += ((char)b).ToString();
			}
			return s;
		}

		public static void StringToByteArray(string s, byte[] data)
		{
			// Clears data first so the unused tail stays zero. Only the low byte of each char is
			// kept.
			Array.Clear(data, 0, data.Length);

			int i = 0;
			foreach (char c in s)
			{
				data[i++] = (byte)c;
				if (i == data.Length) break;	// truncate the string if it's too long
			}
		}

		private static int[] rtcDaysPerMonth = 
		{ 31,28,31,30,31,30,31,31,30,31,30,31 };

		public static int RtcYMD2Days(int nYear, int nMonth, int nDay)
		{
			int nDays = 0, i;
			// Adds the days in all earlier years, counting year 0 and every fourth year as leap:
			// nYear 5 gives 1825 + 2 = 1827.
			if (nYear > 0)
				nDays = nYear * 365 + ((nYear - 1) / 4 + 1);
			for (i = 1; i < nMonth; i++)
				nDays += rtcDaysPerMonth[i - 1];
			// The leap day only counts once February is past.
			if ((nYear % 4 == 0
				&& nMonth > 2))
				nDays += 1;
			nDays += nDay;
			return nDays;
		}

		public static void RtcDays2YMD(int nDays, out int nYear, out int nMonth, out int nDay)
		{
			nYear = 0;
			nMonth = 1;
		
			int nDaysThisYear;
			for (; ; )
			{
				nDaysThisYear = 365;
				if (nYear % 4 == 0)
					nDaysThisYear += 1;
				// nDays is 1-based, so a value equal to the year's length still falls in that
				// year.
				if (nDays <= nDaysThisYear) break;
				nDays -= nDaysThisYear;
				nYear++;
			}
		
			int nDaysThisMonth;
			for (; ; )
			{
				nDaysThisMonth = rtcDaysPerMonth[nMonth - 1];
				if (nMonth == 2 && nYear % 4 == 0)
					nDaysThisMonth += 1;
				if (nDays <= nDaysThisMonth)
					break;
				nDays -= nDaysThisMonth;
				nMonth++;
			}

			nDay = nDays;
		}

		public static void RtcSeconds2YMDHMS(uint dwSeconds, out int nYear, out int nMonth, out int nDay, out int nHour,
			out int nMinute, out int nSecond)
		{
			int nRest = (int)(dwSeconds % 86400);
		
			nHour = nRest / 3600;
			nRest %= 3600;
			nMinute = nRest / 60;
			nSecond = nRest % 60;

			// Adds 1 to the whole days elapsed, because day numbers start at 1.
			RtcDays2YMD((int)((dwSeconds / 3600 / 24) + 1), out nYear, out nMonth, out nDay);
		}

		public static int RtcGetWeekDay(int nYear, int nMonth, int nDay)
		{
			// Maps the day count into 1..7: day 1 gives (1+5)%7+1 = 7.
			return ((RtcYMD2Days(nYear, nMonth, nDay) + 5) % 7 + 1);
		}

		public static int RtcGetDaysForMonth(int nYear, int nMonth)
		{
			int nDaysThisMonth = rtcDaysPerMonth[nMonth - 1];
			if (nMonth == 2 && nYear % 4 == 0)
				nDaysThisMonth += 1;
			return nDaysThisMonth;
		}

		public static uint RtcGetSecondsForWindows()
		{
			int nYear, nMonth, nDay, nHour, nMinute, nSecond;

			DateTime now = DateTime.Now;
			// Only the last two digits of the year enter the count, matching the device calendar.
			nYear = (now.Year % 100);
			nMonth = now.Month;
			nDay = now.Day;
			nHour = now.Hour;
			nMinute = now.Minute;
			nSecond = now.Second;

			// Day 1 is the zero point, so one day is subtracted before converting to seconds.
			return (uint)((RtcYMD2Days(nYear, nMonth, nDay) - 1) * 24 * 3600 + nHour * 3600 + nMinute * 60 + nSecond);
		}
	}
}
