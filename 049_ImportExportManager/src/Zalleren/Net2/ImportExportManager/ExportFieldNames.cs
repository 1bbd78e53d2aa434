using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using Zalleren.Net2.Utils;
using Zalleren.Net2.Language;
using Zalleren.Net2.LibraryLegacy;
using Zalleren.Net2.LibraryLegacy.Helpers;
using System.Diagnostics.CodeAnalysis;

namespace Zalleren.Net2.ImportExportManager
{
    /// <summary>
    /// Defines the <see cref="ExportFieldNames" />.
    /// </summary>
	internal class ExportFieldNames
	{
        /// <summary>
        /// Defines the FieldNameLanguageIds.
        /// </summary>
        private enum FieldNameLanguageIds
        {
            /// <summary>
            /// Defines the surname.
            /// </summary>
            surname = 2909,

            /// <summary>
            /// Defines the middlename.
            /// </summary>
            middlename = 2908,

            /// <summary>
            /// Defines the firstname.
            /// </summary>
            firstname = 2916,

            /// <summary>
            /// Defines the cardnumber.
            /// </summary>
            cardnumber = 25025,

            /// <summary>
            /// Defines the pin.
            /// </summary>
            pin = 4254,

            /// <summary>
            /// Defines the department.
            /// </summary>
            department = 2346,

            /// <summary>
            /// Defines the accesslevel.
            /// </summary>
            accesslevel = 2802,

            /// <summary>
            /// Defines the telephone.
            /// </summary>
            telephone = 2951,

            /// <summary>
            /// Defines the extension.
            /// </summary>
            @extension = 2958,

            /// <summary>
            /// Defines the fax.
            /// </summary>
            fax = 4259,

            /// <summary>
            /// Defines the activationdate.
            /// </summary>
            activationdate = 2650,

            /// <summary>
            /// Defines the expirydate.
            /// </summary>
            expirydate = 2651,

            /// <summary>
            /// Defines the userid.
            /// </summary>
            userid = 1821,

            /// <summary>
            /// Defines the customfieldbase.
            /// </summary>
            customfieldbase = 2960
        };

        /// <summary>
        /// Gets or sets the Surname.
        /// </summary>
        private string Surname { get; set; }

        /// <summary>
        /// Gets or sets the MiddleName.
        /// </summary>
        private string MiddleName { get; set; }

        /// <summary>
        /// Gets or sets the FirstName.
        /// </summary>
        private string FirstName { get; set; }

        /// <summary>
        /// Gets or sets the CardNumber.
        /// </summary>
        private string CardNumber { get; set; }

        /// <summary>
        /// Gets or sets the PIN.
        /// </summary>
        private string PIN { get; set; }

        /// <summary>
        /// Gets or sets the DepartmentName.
        /// </summary>
        private string DepartmentName { get; set; }

        /// <summary>
        /// Gets or sets the AccessLevelName.
        /// </summary>
        private string AccessLevelName { get; set; }

        /// <summary>
        /// Gets or sets the Telephone.
        /// </summary>
        private string Telephone { get; set; }

        /// <summary>
        /// Gets or sets the Extension.
        /// </summary>
        private string Extension { get; set; }

        /// <summary>
        /// Gets or sets the Fax.
        /// </summary>
        private string Fax { get; set; }

        /// <summary>
        /// Gets or sets the ActivationDate.
        /// </summary>
        private string ActivationDate { get; set; }

        /// <summary>
        /// Gets or sets the ExpiryDate.
        /// </summary>
        private string ExpiryDate { get; set; }

        /// <summary>
        /// Gets or sets the UserId.
        /// </summary>
        private string UserId { get; set; }

        /// <summary>
        /// Gets or sets the CustomFields.
        /// </summary>
        private string[] CustomFields { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExportFieldNames"/>
        /// class.
        /// </summary>
		internal ExportFieldNames()
		{
			int i;
			// Every label is loaded in the user's language by its id. The constructor also queries
			// the database, so each new instance costs a round trip.
			Surname = Lang.LoadString((int)FieldNameLanguageIds.surname);
			MiddleName = Lang.LoadString((int)FieldNameLanguageIds.middlename);
			FirstName = Lang.LoadString((int)FieldNameLanguageIds.firstname);
			CardNumber = Lang.LoadString((int)FieldNameLanguageIds.cardnumber);
			PIN = Lang.LoadString((int)FieldNameLanguageIds.pin);
			DepartmentName = Lang.LoadString((int)FieldNameLanguageIds.department);
			AccessLevelName = Lang.LoadString((int)FieldNameLanguageIds.accesslevel);
			Telephone = Lang.LoadString((int)FieldNameLanguageIds.telephone);
			Extension = Lang.LoadString((int)FieldNameLanguageIds.@extension);
			Fax = Lang.LoadString((int)FieldNameLanguageIds.fax);
			ActivationDate = Lang.LoadString((int)FieldNameLanguageIds.activationdate);
			ExpiryDate = Lang.LoadString((int)FieldNameLanguageIds.expirydate);
			UserId = Lang.LoadString((int)FieldNameLanguageIds.userid);

			//default to the dialog value for the custom fields until we get
			//the actual defined ones from the database.
			CustomFields = new string[ResourceTables.GetInt(25)];
			// Slots start at index 1, so index 0 always stays null and GetString drops it. The
			// array length from GetInt(25) must be greater than GetInt(24), or the last pass
			// throws IndexOutOfRangeException.
			for (i = 1; i <= ResourceTables.GetInt(24); i++)
			{
				// Each custom field's default label id is the base id plus its slot number. For
				// example, slot 3 loads label 2960 + 3 = 2963.
				CustomFields[i] = Lang.LoadString((int)FieldNameLanguageIds.customfieldbase + i);
			}

			//override the custom field defaults with values
			//explicitly defined in the userexportfield tables.
			using (DataSet oDB = DataProvider.GetDataSet(Net2sql.CustomFields, DatabaseHelper.ConnectionString))
			{
				// Only the first table of the result set is read. If it has no rows, every custom
				// field keeps its default label.
				foreach (DataRow row in oDB.Tables[0].Rows)
				{
					// The id is parsed from the column's text, so a non-numeric value throws
					// FormatException and stops construction.
					int nIdx = Convert.ToInt32(row[ColumnNames.usexCustomFieldId.ToString()].ToString());
					// Ids above the same limit used for the defaults are skipped. This means a
					// database label can only replace a slot that already has a default.
					if (nIdx <= ResourceTables.GetInt(24))
					{
						// If two rows share an id, the later row's text wins.
						CustomFields[nIdx] = row[ColumnNames.usexFieldText.ToString()].ToString();
					}
				}
			}
		}
        /// <summary>
        /// The GetString.
        /// </summary>
        /// <param name="delimiter">The delimiter<see cref="string"/>.</param>
        /// <returns>The <see cref="string"/>.</returns>
		internal string GetString(string delimiter=Constants.Comma)
		{
			var result = new StringBuilder();
			// Column order is set by the order of these appends, not by the order of the
			// properties. Card number comes first. Each label is wrapped in single quotes and
			// followed by the delimiter.
			result.Append(Constants.SingleQuote).Append(CardNumber).Append(Constants.SingleQuote).Append(delimiter);
			result.Append(Constants.SingleQuote).Append(Surname).Append(Constants.SingleQuote).Append(delimiter);
			result.Append(Constants.SingleQuote).Append(MiddleName).Append(Constants.SingleQuote).Append(delimiter);
			result.Append(Constants.SingleQuote).Append(FirstName).Append(Constants.SingleQuote).Append(delimiter);
			result.Append(Constants.SingleQuote).Append(PIN).Append(Constants.SingleQuote).Append(delimiter);
			result.Append(Constants.SingleQuote).Append(DepartmentName).Append(Constants.SingleQuote).Append(delimiter);
			result.Append(Constants.SingleQuote).Append(AccessLevelName).Append(Constants.SingleQuote).Append(delimiter);
			result.Append(Constants.SingleQuote).Append(Telephone).Append(Constants.SingleQuote).Append(delimiter);
			result.Append(Constants.SingleQuote).Append(Extension).Append(Constants.SingleQuote).Append(delimiter);
			result.Append(Constants.SingleQuote).Append(Fax).Append(Constants.SingleQuote).Append(delimiter);
			result.Append(Constants.SingleQuote).Append(ActivationDate).Append(Constants.SingleQuote).Append(delimiter);
			result.Append(Constants.SingleQuote).Append(ExpiryDate).Append(Constants.SingleQuote).Append(delimiter);
			// Null slots are left out, which drops index 0 and any slots the default loop never
			// filled. Custom columns come out in slot order.
			foreach (string cf in CustomFields.Where(c => c != null))
			{
				result.Append(Constants.SingleQuote).Append(cf).Append(Constants.SingleQuote).Append(delimiter);
			}
			// UserId is always the last column, after the custom fields, not beside the other
			// fixed fields.
			result.Append(Constants.SingleQuote).Append(UserId).Append(Constants.SingleQuote).Append(delimiter);

			// Exactly one character is removed. This strips the whole trailing delimiter only when
			// the delimiter is one character long.
			return result.ToString().Remove(result.Length - 1);//remove last comma

		}
	}
}
