namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Reader area view.
	/// </summary>
	public interface IReaderAreaView
	{
		/// <summary>
		/// Gets the area identifier.
		/// </summary>
		/// <value>The area identifier.</value>
		int AreaId { get; }
		/// <summary>
		/// Gets the name of the reader area.
		/// </summary>
		/// <value>The name of the reader area.</value>
		string ReaderAreaName { get; }
		/// <summary>
		/// Gets the timezone identifier.
		/// </summary>
		/// <value>The timezone identifier.</value>
		int TimezoneId { get; }
	}
}
