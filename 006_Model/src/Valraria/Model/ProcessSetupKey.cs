/*
 * A key identifying ProcessSetup entities through the Code property. Every constructor and Clear
 * set EntityType, so a new or cleared key always reports ProcessSetup.
 */
using System;

namespace Valraria.Model
{
    public class ProcessSetupKey : MxEntityKeyBase
    {
        public const string ObjectName = "ProcessSetup";
        public ProcessSetupKey() : base(PropertyCode.Code)
        {
            this.EntityType = EntityType.ProcessSetup;
        }
        public ProcessSetupKey(KeySchema schema) : base(schema, PropertyCode.Code)
        { 
            this.EntityType = EntityType.ProcessSetup;
        }
        public ProcessSetupKey(string id, int number) : base(PropertyCode.Code)
        {
            this.EntityType = EntityType.ProcessSetup;
            // Throws when Assign rejects the id and number pair, so this constructor never returns
            // an unassigned key.
            if(!this.Assign(id, number))
                throw new InvalidProgramException();
        }
        public override void Clear()
        {
            // EntityType is set again after the base reset, so the cleared key still reports
            // ProcessSetup.
            base.Clear();
            this.EntityType = EntityType.ProcessSetup;
        }
    }
}
