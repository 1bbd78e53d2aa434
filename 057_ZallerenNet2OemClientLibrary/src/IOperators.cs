using System.Collections.Generic;

namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Operators.
	/// </summary>
	public interface IOperators
	{
		/// <summary>
		/// Gets the operators data source.
		/// </summary>
		/// <value>The operators data source.</value>
		OperatorSet OperatorsDataSource { get; }

		/// <summary>
		/// Users the dictionary.
		/// </summary>
		/// <returns>The dictionary.</returns>
		Dictionary<int , string> UsersDictionary();
	}
}
