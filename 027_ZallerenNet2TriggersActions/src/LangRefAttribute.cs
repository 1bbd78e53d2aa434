/*
 * Attribute carrying an integer ID, set only through its internal constructor.
 */
using System;

namespace Zalleren.Net2.TriggersActions
{
    class LangRefAttribute : Attribute
    {
        internal LangRefAttribute(int id)
        {
            this.ID = id;
        }

        internal int ID { get; set; }
    }
}
