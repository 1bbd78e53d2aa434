/*
 * Internal contract pairing a yes/no verification check with a list of integer IDs.
 */
using System.Collections.Generic;

namespace Zalleren.Net2.CommsServer
{
	internal interface IPartitionManagement
	{
		bool Verification();
		IList<int> PartitionAcuList();
	}
}
