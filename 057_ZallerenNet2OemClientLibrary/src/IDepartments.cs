using System.Collections.Generic;

namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Departments.
	/// </summary>
	public interface IDepartments
	{
		/// <summary>
		/// Gets the departments data source.
		/// </summary>
		/// <value>The departments data source.</value>
		DepartmentsSet DepartmentsDataSource { get; }

		/// <summary>
		/// Departments the dictionary.
		/// </summary>
		/// <returns>The dictionary.</returns>
		Dictionary<int, string> DepartmentsDictionary();
	}
}
