/*
 * Static string helpers that look up an enum member by name, turn text into its ASCII byte values,
 * reverse and proper-case text, and join a first name and surname for display. The methods share
 * no state and can be called in any order.
 */
using System;
using System.Linq;
using System.Text;
using System.Reflection;
using Zalleren.Net2.Language;

namespace Zalleren.Net2.Utils
{
	public class StringFunctions
	{
		/// <summary>
		/// returns an enum value from a string. 
		/// Throws an ArgumentException if not available in the desired Enum
		/// </summary>
		public static Object StringToEnum(Type t, string Value)
		{
			// Field names are matched case-insensitively, so "red" finds Red, and the first
			// matching field's value is read as a static field.
			var fields = t.GetFields();
			for (var i = 0; i < fields.Length; i = i + 1)
			{
				var fi = fields[i];
				if (fi.Name.Equals(Value, StringComparison.OrdinalIgnoreCase))
				{
					return fi.GetValue(null);
				}
			}
			throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, l.bc("0789qfc."), Value, t.ToString()));
		}

		public static string StringToASCIIEncoded(string input)
		{
			StringBuilder sb = null;
			if (string.IsNullOrEmpty(input))
			{
				throw new ArgumentNullException(l.bc("0389?<}\'>-$(+"));
			}
			// Each byte is appended as its decimal number with no separator, so "AB" becomes
			// "6566".
			byte[] array = Encoding.ASCII.GetBytes(input.ToCharArray());
			sb = new StringBuilder();
			for (var i = 0; i < array.Length; i = i + 1)
			{
				sb.Append(array[i]);
				Console.WriteLine(Convert.ToInt32(array[i]));
			}

			return sb.ToString();
		}

		public static string Reverse(string str)
		{
			var charArray = str.ToCharArray();
			var length = str.Length - 1;
			if (0 == length)
			{
				return str;
			}
			// Swaps characters from both ends inward with a three-step XOR swap, which needs no
			// temporary; for "abc" only indices 0 and 2 swap, and the middle character stays.
			for (var begin = 0; begin < length; length--)
			{
				charArray[begin] ^= charArray[length];
				charArray[length] ^= charArray[begin];
				charArray[begin] ^= charArray[length];
				begin++;
			}
			return new string(charArray);
		}

		public static string ProperCase(string strInput)
		{
			var capitalizeNext = true;
			var properCase = new StringBuilder();
			var astrInput = strInput;
			// Whitespace sets the flag and any other character clears it, so only letters at the
			// start or right after whitespace are upper-cased: "o'NEIL smith" gives "O'neil
			// Smith".
			for (var i = 0; i < astrInput.Length; i = i + 1)
			{
				var c = astrInput[i];
				if (Char.IsWhiteSpace(c))
				{
					capitalizeNext = true;
				}
				else if (Char.IsLetter(c) && capitalizeNext)
				{
					c = Char.ToUpper(c);
					capitalizeNext = false;
				}
				else
				{
					c = Char.ToLower(c);
					capitalizeNext = false;
				}
				properCase.Append(c);
			}
			return properCase.ToString();
		}

		/// <summary>
		/// Create name (for display) using First Name and Surname
		/// </summary>
		public static string MakeDisplayName(string firstName, string surname, bool firstNameBeforeSurname)
		{
			var displayName = "";
			// The separator is used only when both names are non-blank. Otherwise the first name
			// is returned untrimmed if it is non-blank, and the surname if it is not.
			if (firstName.Trim().Length > 0 && surname.Trim().Length > 0)
			{
				displayName = firstNameBeforeSurname ? firstName + l.bc("3f78?f/") + surname : surname + l.bc("3f707") + firstName;
			}
			else
			{
				if (firstName.Trim().Length > 0)
				{
					displayName = firstName;
				}
				else
				{
					displayName = surname;
				}
			}

			return displayName;
		}
	}
}
