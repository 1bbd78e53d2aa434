using System.Collections.Generic;

namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Users.
	/// </summary>
	public interface IUsers
	{
		/// <summary>
		/// Gets the users data source.
		/// </summary>
		/// <value>The users data source.</value>
		UsersSet UsersDataSource { get; }

		/// <summary>
		/// Userses the list.
		/// </summary>
		/// <returns>The list.</returns>
		Dictionary<int , IUserView> UsersList();
	}
}
