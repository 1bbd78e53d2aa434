using System.Collections.Generic;
using System.ComponentModel;

namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Staff categories.
	/// </summary>
	[EditorBrowsable( EditorBrowsableState.Never )]
	public interface IStaffCategories
	{
		/// <summary>
		/// Gets the staff categories data source.
		/// </summary>
		/// <value>The staff categories data source.</value>
		StaffCategoriesSet StaffCategoriesDataSource { get; }

		/// <summary>
		/// Staffs the categories dictionary.
		/// </summary>
		/// <returns>The categories dictionary.</returns>
		Dictionary<int, string> StaffCategoriesDictionary();
	}
}
