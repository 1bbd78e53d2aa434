namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Io board view
	/// </summary>
	public interface IIoBoardView
	{
		/// <summary>
		/// Gets the io board identifier.
		/// </summary>
		/// <value>The io board identifier.</value>
		int IoBoardId { get; }

		/// <summary>
		/// Gets the mac address.
		/// </summary>
		/// <value>The mac address.</value>
		string MacAddress { get; }
	
		/// <summary>
		/// Gets the name.
		/// </summary>
		/// <value>The name.</value>
		string Name{ get; }
	}
}
