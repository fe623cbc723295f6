/*
 * A key identifying ProcessStageSetup entities through the Code property. Every constructor and
 * Clear set EntityType, so new and cleared keys report ProcessStageSetup.
 */
using System;

namespace Valraria.Model
{
    public class ProcessStageSetupKey : MxEntityKeyBase
    {
        public ProcessStageSetupKey() : base(PropertyCode.Code)
        {
            this.EntityType = EntityType.ProcessStageSetup;
        }
        public ProcessStageSetupKey(KeySchema schema)
            : base(schema, PropertyCode.Code)
        { 
            this.EntityType = EntityType.ProcessStageSetup;
        }

        public ProcessStageSetupKey(string id, int number) : base(PropertyCode.Code)
        {
            this.EntityType = EntityType.ProcessStageSetup;
            // Throws InvalidProgramException when Assign refuses the id and number, so the
            // constructor never returns an unassigned key.
            if(!this.Assign(id, number))
                throw new InvalidProgramException();
        }
        public override void Clear()
        {
            base.Clear();
            // Set again after base.Clear so the cleared key still reports ProcessStageSetup.
            this.EntityType = EntityType.ProcessStageSetup;
        }
    }
}
