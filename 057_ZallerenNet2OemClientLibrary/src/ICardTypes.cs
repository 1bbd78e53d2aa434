/*
 * Gives a card types set and an int-to-string dictionary of card types.
 */
using System.Collections.Generic;

namespace Zalleren.Net2.OemClientLibrary
{
	public interface ICardTypes
	{
		CardTypesSet CardTypesDataSource { get; }

		Dictionary<int, string> CardTypesDictionary();
	}
}
