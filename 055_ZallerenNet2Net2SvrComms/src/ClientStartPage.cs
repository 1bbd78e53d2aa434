using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.IO;
using System.Net;
using Zalleren.Net2.Net2SvrComms.Enums;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.Net2SvrComms
{
	/// <summary>
	/// Each Get method returns null when the stored checksum matches the one the caller passes in,
	/// so a client resends the value it was last given.
	/// </summary>
	public class ClientStartPage
	{
		#region Activation Web Part Section

		const string ACTIVATION_ACTIVATION_KEY = "ActivationKey";
		const string ACTIVATION_INSTALLER_DETAIL = "InstallerDetail";
		const string ACTIVATION_INSTALLER_TEL = "TelephoneNo";
		const string ACTIVATION_INSTALLER_EMAIL = "EmailAddress";
		const string ACTIVATION_INSTALLER_URL = "WebSiteUrl";
		const string DISPLAYER_INSTALLER_DETAILS = "DisplayInstallerDetails";

		#endregion

		#region Get Methods

		/// <summary>
		/// Returns the MainStartPage display. Can return null is there are no changes since 
		/// the previous call (ie. checksum returned from this function should be the same next
		/// time).
		/// </summary>
		/// <param name="checksum"></param>
		/// <returns></returns>
		public byte[] GetMainStartPage(ref int checksum)
		{
			var currentBytes = GetBytesChecksum(StartPageDisplayTypes.MainPage);
			// A checksum of 0 means nothing to send. The caller's checksum is left unchanged, so
			// content stored later is still picked up.
			if (currentBytes == 0 || currentBytes == checksum) {
				return null;
			}
			checksum = currentBytes;
			return GetStoredBytes(StartPageDisplayTypes.MainPage);
		}

		/// <summary>
		/// Returns the custom image of the installer's logo. Can return null is there are no changes since 
		/// the previous call (ie. checksum returned from this function should be the same next
		/// time).
		/// </summary>
		/// <param name="checksum"></param>
		/// <returns></returns>
		public byte[] GetInstallerLogo(ref int checksum)
		{
			var currentBytes = GetBytesChecksum(StartPageDisplayTypes.InstallerLogo);
			if (currentBytes == 0 || currentBytes == checksum) {
				return null;
			}
			checksum = currentBytes;
			return GetStoredBytes(StartPageDisplayTypes.InstallerLogo);
		}

		/// <summary>
		/// Returns the Net2 Services web part details. Can return null is there are no changes since 
		/// the previous call (ie. checksum returned from this function should be the same next
		/// time).
		/// </summary>
		/// <param name="checksum"></param>
		/// <returns></returns>
		public byte[] GetNet2ServicesWebPart(ref int checksum)
		{
			var currentBytes = GetBytesChecksum(StartPageDisplayTypes.Net2ServicesWebPart);
			if (currentBytes == 0 || currentBytes == checksum) {
				return null;
			}
			checksum = currentBytes;
			return GetStoredBytes(StartPageDisplayTypes.Net2ServicesWebPart);
		}

		/// <summary>
		/// Returns the Activation web part details. Can return null is there are no changes since 
		/// the previous call (ie. checksum returned from this function should be the same next
		/// time).
		/// </summary>
		/// <param name="checksum"></param>
		/// <returns></returns>
		public byte[] GetActivationWebPart(ref int checksum)
		{
			var currentBytes = 0;
			try {
				DataTable dtActivationDetails = GetActivationDetails();

				if (dtActivationDetails != null && dtActivationDetails.Rows.Count > 0) {
					DataRow drActivationData = dtActivationDetails.Rows[0];
					// Formatting through "{0}" turns a DBNull column into an empty string, so the
					// length checks below never see null.
					string strDisplayInstallerDetails = string.Format("{0}", drActivationData[DISPLAYER_INSTALLER_DETAILS]);
					string strInstallerDetail = string.Format("{0}", drActivationData[ACTIVATION_INSTALLER_DETAIL]);
					string strInstallerTel = string.Format("{0}", drActivationData[ACTIVATION_INSTALLER_TEL]);
					string strInstallerMail = string.Format("{0}", drActivationData[ACTIVATION_INSTALLER_EMAIL]);
					string strInstallerUrl = string.Format("{0}", drActivationData[ACTIVATION_INSTALLER_URL]);

					// Any one non-empty contact value, or the display flag, selects the patched
					// page. A non-empty flag text must parse as "True" or "False" in any case, or
					// Convert.ToBoolean throws, and the finally block then sets checksum to 0.
					if ((strInstallerDetail.Length > 0)
						|| (strInstallerTel.Length > 0)
						|| (strInstallerMail.Length > 0)
						|| (strInstallerUrl.Length > 0)
						|| (strDisplayInstallerDetails.Length > 0 && Convert.ToBoolean(strDisplayInstallerDetails))) {
						// Only the stored page checksum is compared, so the installer values
						// patched in below do not affect whether the page is resent.
						currentBytes = GetBytesChecksum(StartPageDisplayTypes.ActivationWebPart);
						if (currentBytes == checksum) {
							checksum = currentBytes;
							return null;
						}
						// At least 1 installer details exist for display, so this overwrites the stored passed html.
						// The stored html & image are patched with installer replacable text, resulting html bytes
						// are returned to remote client for display and bypass the stored original html & image.
						// Fetch stored html as text.
						string strHtml = GetStoredString(StartPageDisplayTypes.ActivationWebPart);
						// Patch in TEL number.
						strHtml = strHtml.Replace("##TEL_NO##", WebUtility.HtmlEncode(string.Format("{0}", drActivationData[ACTIVATION_INSTALLER_TEL])));
						// Patch in EMAIL#.
						strHtml = strHtml.Replace("##EMAIL_ADD##", FormatEmail(string.Format("{0}", drActivationData[ACTIVATION_INSTALLER_EMAIL])));
						// Patch in URL.
						strHtml = strHtml.Replace("##WEB_URL##", FormatUrl(string.Format("{0}", drActivationData[ACTIVATION_INSTALLER_URL])));
						// Patch in Installer Details.
						strHtml = strHtml.Replace("##ADD_INFO##", WebUtility.HtmlEncode(strInstallerDetail));

						// The logo cell is replaced only when a logo is stored and the page holds
						// exactly this cell markup. Otherwise the placeholder text stays.
						if (GetBytesChecksum(StartPageDisplayTypes.InstallerLogo) > 0) {
							// Patch in the installer logo (if exists).
							strHtml = strHtml.Replace("<td valign=\"middle\" class=\"CentreText\">installerimage.jpg</td>", "<td valign=\"middle\" class=\"CentreText\"><img src=\"data:image/" + GetBinaryImageFileExtension(StartPageDisplayTypes.InstallerLogo) + ";base64," + Convert.ToBase64String(GetStoredBytes(StartPageDisplayTypes.InstallerLogo)) + "\" style=\"max-height:48px\">");
						}

						return StringToBinary(strHtml);
					}
				}

				// With no installer details to show, the stored page is sent unpatched.
				currentBytes = GetBytesChecksum(StartPageDisplayTypes.ActivationWebPart);
				if (currentBytes == checksum) {
					return null;
				}
				return GetStoredBytes(StartPageDisplayTypes.ActivationWebPart);

			} finally {
				// On every exit the caller's checksum becomes the last value read: 0 if nothing
				// was read, otherwise the stored activation page checksum.
				checksum = currentBytes;
			}
		}

		/// <summary>
		/// Gets the file extension from the binary image type.
		/// </summary>
		/// <param name="eDisplayType"></param>
		/// <returns></returns>
		public string GetBinaryImageFileExtension(StartPageDisplayTypes eDisplayType)
		{
			// Any failure, such as no row, an empty image or an unknown signature, ends in the
			// catch and returns an empty string.
			try {
				using (var dsExt = DataProvider.GetDataSet(Constants.SQLGetBinaryImageFileExt + String.Format(Constants.SQLGetBinaryImageFileExtAndFilter, (int)eDisplayType))) {
					byte[] byteImg = (byte[])dsExt.Tables[0].Rows[0][0];
					string strHexImg = ByteArrayToHexStr(byteImg);

					// Signatures are matched as spaced hex text anywhere in the image, and the
					// first match wins, so the order of these checks matters.
					if (strHexImg.Contains(Constants.signaturePNG)) {
						return Constants.signaturePNGType;
					}
					if (strHexImg.Contains(Constants.signatureGIF)) {
						return Constants.signatureGIFType;
					}
					if (strHexImg.Contains(Constants.signatureJPGx1)) {
						return Constants.signatureJPGType;
					}
					if (strHexImg.Contains(Constants.signatureJPGx2)) {
						return Constants.signatureJPGType;
					}
					if (strHexImg.Contains(Constants.signatureJPGx3)) {
						return Constants.signatureJPGType;
					}
					throw new Exception(Constants.ErrUnexpectedFileExtnSignature + strHexImg + ".");
				}
			} catch (Exception)
			{
			}
			return "";
		}

		#endregion

		#region Helper Methods

		private string ByteArrayToHexStr(byte[] byteArray)
		{
			int arrByteLen = byteArray.Length;
			int hexIdx = 0;
			// Each byte takes two hex digits, with a space only between bytes, giving 3n-1 chars.
			// For example, 3 bytes give "0A 1B 2C", 8 chars. An empty array gives length -1 and
			// throws.
			char[] charHexStr = new char[3 * arrByteLen - 1];

			for (int i = 0; i < arrByteLen; i++) {
				string strHex = byteArray[i].ToString("X2");
				charHexStr[hexIdx++] = strHex[0];
				charHexStr[hexIdx++] = strHex[1];
				if (i < arrByteLen - 1) {
					charHexStr[hexIdx++] = ' ';
				}
			}
			return new String(charHexStr);
		}

		/// <summary>
		/// Returns the Activation details from the config database.
		/// </summary>
		/// <returns></returns>
		private DataTable GetActivationDetails()
		{
			var dsActivationDetail = DataProvider.GetDataSet(Constants.SQLGetActivationDetail, new SqlParameter[0]);
			// Index 0 - [ActivationKey, DisplayInstallerDetails,
			//			  InstallerDetail, TelephoneNo, EmailAddress, WebSiteUrl - yes/no]
			// The DataSet may have many tables, so only return the first.
			return dsActivationDetail.Tables[0];
		}

		/// <summary>
		/// Formats the Email by appending the mailto type
		/// and replacing any trailing html, and returns this.
		/// </summary>
		/// <param name="strInstallerEmail"></param>
		/// <returns></returns>
		private string FormatEmail(string strInstallerEmail)
		{
			string tempStr = string.Empty;
			if (!string.IsNullOrEmpty(strInstallerEmail)) {
				tempStr = SetUrlString(strInstallerEmail, "mailto:");
			}
			return tempStr;
		}

		/// <summary>
		/// Formats the URL by appending the https type
		/// and replacing any trailing html, and returns this.
		/// </summary>
		/// <param name="strUrl"></param>
		/// <returns></returns>
		private string FormatUrl(string strUrl)
		{
			string tempStr = string.Empty;
			if (!string.IsNullOrEmpty(strUrl)) {
				tempStr = strUrl.Replace("https://", "").Replace("http://", "");
				tempStr = SetUrlString(tempStr, "https://");
			}
			return tempStr;
		}

		/// <summary>
		/// Formats the URL string by searching for the requested type
		/// and formats accordingly by replacing any trailing html, and returns this.
		/// </summary>
		/// <param name="strUrl"></param>
		/// <param name="strFormat"></param>
		/// <returns></returns>
		private string SetUrlString(string strUrl, string strFormat)
		{
			string tempStrType = strUrl;
			if (strFormat.Equals("mailto:", StringComparison.OrdinalIgnoreCase)) {
				tempStrType = strUrl.Replace("http://", "");
			}

			// Both the href and the link text are HTML-encoded, so stored values cannot break out
			// of the attribute or the element.
			return "<a href=\"" + strFormat + WebUtility.HtmlEncode(strUrl) + "\" target=\"_blank\">" + WebUtility.HtmlEncode(tempStrType) + "</a>";
		}

		private int GetBytesChecksum(StartPageDisplayTypes displayType)
		{
			return DataProvider.ExecuteScalar(Constants.SQLGetStartPageInformationChecksum + string.Format(Constants.SQLGetStartPageInformationChecksumId, (int)displayType), 0);
		}

		private DataTable GetInstallerDisplayData(StartPageDisplayTypes displayType)
		{
			SqlParameter[] param ={
				new SqlParameter(Constants.SQLParamUUID, SqlDbType.Int) { Value = (int)displayType }
			};

			return DataProvider.GetDataSet(Constants.SQLGetInstallerDisplayData, param).Tables[0];
		}

		private byte[] GetStoredBytes(StartPageDisplayTypes displayType)
		{
			// Reads the first column of the first row, so a missing row throws here.
			return (byte[])GetInstallerDisplayData(displayType).Rows[0][0];
		}

		private string GetStoredString(StartPageDisplayTypes displayType, bool convertToUnicode = false)
		{
			string result = String.Empty;
			using (var stream = new MemoryStream((byte[])GetInstallerDisplayData(displayType).Rows[0][0])) {
				// Encoding.Default is the system ANSI code page on .NET Framework. StringToBinary
				// uses the same encoding, so the patched page goes back out in the form it was
				// stored in.
				using (var reader = new StreamReader(stream, Encoding.Default)) {
					result += reader.ReadToEnd();
				}
			}

			if (convertToUnicode) {
				// Transform to Unicode from the stored ANSI format.
				result = Encoding.Unicode.GetString(Encoding.Default.GetBytes(result));
			}
			return result;
		}

		private byte[] StringToBinary(string sData)
		{
			return Encoding.Default.GetBytes(sData);
		}

		#endregion
	}
}
