using System;
using System.Collections.Generic;

namespace Zalleren.Net2.OemClientLibrary
{
    /// <summary>
    /// Implemenetation of ICardTypes interface
    /// </summary>
    internal class CardTypes : ICardTypes, IInternalSet
    {
        private CardTypesSet _cardTypesSet;
        public CardTypes(CardTypesSet newSet)
        {
            _cardTypesSet = newSet;
        }

        #region ICardTypes interface methods

        /// <summary>
        /// Card Type dataset
        /// </summary>
        public CardTypesSet CardTypesDataSource
        {
            get { return _cardTypesSet; }
        }

        /// <summary>
        /// Gets a Dictionary of all the CardTypes set
        /// </summary>
        /// <returns>A dictionary of cardtypeid and Card Type name</returns>
        public Dictionary<int, string> CardTypesDictionary()
        {
            // A new dictionary is built on every call from the rows present at that moment, so
            // later changes to the set are not reflected in it.
            Dictionary<int, string> cardType = new Dictionary<int, string>();
            foreach (CardTypesSet.CardTypeRow reader in _cardTypesSet.CardType.Rows)
            {
                // Dictionary.Add throws ArgumentException on a repeated CardTypeID, so two rows
                // with the same ID make the whole call fail rather than keep either name.
                cardType.Add(reader.CardTypeID, reader.Name);
            }
            return cardType;
        }
        #endregion ICardTypes interface methods

        #region IInternalSet interface implementation
        public System.Data.DataSet InternalDataSource
        {
            // Returns the same set instance as CardTypesDataSource, not a copy.
            get { return _cardTypesSet; }
        }
        #endregion IInternalSet interface implementation
    }
}
