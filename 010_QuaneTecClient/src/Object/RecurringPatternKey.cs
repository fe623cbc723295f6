/*
 * Integer key for recurring patterns, using the key type name "RecurringPattern".
 */
using System;

namespace QuaneTec.Client.Object
{
    public class RecurringPatternKey : MxInt32Key
    {
        public RecurringPatternKey() : base("RecurringPattern") { }

        public RecurringPatternKey(Int32 id) : base("RecurringPattern", id) { }
    }
}
