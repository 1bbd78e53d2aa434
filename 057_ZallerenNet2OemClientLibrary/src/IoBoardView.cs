/*
 * Presents one IO board row as a read-only view: the constructor reads the board's ID, name and
 * MAC address from the row once, and the properties only return them.
 */
namespace Zalleren.Net2.OemClientLibrary
{
	internal class IoBoardView : IIoBoardView
	{
		private int _ioBoardId;
		private string _name;
		private string _macAddress;

		public IoBoardView(IoBoardsSet.IoBoardRow thisRow)
		{
			_ioBoardId = thisRow.IOBoardID;
			_name = thisRow.Name;
			_macAddress = thisRow.MACAddress;
		}

		public int IoBoardId
		{
			get
			{
				return _ioBoardId;
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
		}

		public string MacAddress
		{
			get
			{
				return _macAddress;
			}
		}
	}
}
