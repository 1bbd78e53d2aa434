using System.Collections.Generic;
using System.Data;

namespace Zalleren.Net2.OemClientLibrary
{
    // This is so things like event log retreival can work with either a System.Dataset or one of the OEM type datasets
    internal class CardTemplates : ICardTemplates, IInternalSet
    {

        private CardTemplateSet _cardTemplateSet;

        public CardTemplates(CardTemplateSet newSet)
        {
            _cardTemplateSet = newSet;
        }

        public CardTemplateSet CardTemplatesDataSource
        {
            get { return _cardTemplateSet; }
        }
        
        public Dictionary<int, string> CardTemplatesDictionary()
        {
            Dictionary<int, string> returnDictionary = new Dictionary<int, string>();

            // An empty template table gives an empty dictionary.
            foreach (CardTemplateSet.CardTemplatesRow templateSet in _cardTemplateSet.CardTemplates.Rows)
            {
                // Dictionary.Add throws ArgumentException if two rows share a CardId, so CardId
                // must be unique in the set.
                returnDictionary.Add(templateSet.CardId, templateSet.TemplateName);
            }

            return returnDictionary;
        }

        /// <summary>
        /// This returns the same set as CardTemplatesDataSource, typed as a plain DataSet.
        /// </summary>
        public DataSet InternalDataSource
        {
            get { return _cardTemplateSet; }
        }

    }
}
