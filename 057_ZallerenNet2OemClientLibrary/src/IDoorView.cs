namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Door view
	/// </summary>
	public interface IDoorView
	{
		/// <summary>
		/// Gets the identifier.
		/// </summary>
		/// <value>The identifier.</value>
		int Id { get; }

		/// <summary>
		/// Gets the address.
		/// </summary>
		/// <value>The address.</value>
		int Address { get; }

		/// <summary>
		/// Gets the name.
		/// </summary>
		/// <value>The name.</value>
		string Name { get; }

		/// <summary>
		/// Gets the open time.
		/// </summary>
		/// <value>The door open time.</value>
		int DoorOpenTime { get; }

		/// <summary>
		/// Gets the type of the door.
		/// </summary>
		/// <value>The type of the door.</value>
		int DoorType { get; }

		/// <summary>
		/// Gets the flag.
		/// </summary>
		/// <value>The flag.</value>
		int StatusFlag { get; }

		/// <summary>
		/// Gets the door group identifier.
		/// </summary>
		/// <value>The door group identifier.</value>
		int DoorGroupId { get; }
	}
}
