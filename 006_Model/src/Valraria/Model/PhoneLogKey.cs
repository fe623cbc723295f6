/*
 * Identifies a phone log entity: every constructor and Clear leave EntityType set to PhoneLog.
 */
using System;

namespace Valraria.Model
{
    public class PhoneLogKey : MxEntityKeyBase
    {
        public const string ObjectName = "PhoneLog";
        // Constructors
        public PhoneLogKey() : base(StringTableLoader.GetString(16701))
        {
            EntityType = EntityType.PhoneLog;
        }
        public PhoneLogKey(MxFieldSchema schema) : base(schema, StringTableLoader.GetString(16701))
        {
            EntityType = EntityType.PhoneLog;
        }
        public PhoneLogKey(string id, int number = 0) : base(StringTableLoader.GetString(16701))
        {
            EntityType = EntityType.PhoneLog;
            // If Assign rejects the id and number, construction throws InvalidProgramException.
            if (!Assign(id, number))
            {
                throw new InvalidProgramException();
            }
        }
        public override void Clear()
        {
            // Re-applies the entity type after base.Clear, so a cleared key is still a phone log
            // key.
            base.Clear();
            EntityType = EntityType.PhoneLog;
        }
    }
}
