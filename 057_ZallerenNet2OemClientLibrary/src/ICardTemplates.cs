/*
 * Gives a card template set and an int-to-string dictionary of card templates.
 */
using System.Collections.Generic;

namespace Zalleren.Net2.OemClientLibrary
{
	public interface ICardTemplates
	{
		CardTemplateSet CardTemplatesDataSource { get; }

		Dictionary<int, string> CardTemplatesDictionary();
	}
}
