using System;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// Language Reference Attribute Decleration used for encoding language reference information into code
    /// </summary>
    internal class LangRefAttribute : Attribute 
    { 
        /// <summary>
        ///  Setup LangRefAttribute with an integer ID
        /// </summary>
        /// <param name="id">Language reference ID</param>
        internal LangRefAttribute(int id)
        {
            // The id is stored unchanged; no range or uniqueness is checked.
            ID = id;
        }

        /// <summary>
        /// Holds the text entry number passed to the constructor.
        /// </summary>
        internal int ID { get; set; }
    }
}
