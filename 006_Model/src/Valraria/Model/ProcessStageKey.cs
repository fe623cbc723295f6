/*
 * A key for ProcessStage entities, based on the Code property. EntityType is set on construction
 * and set again after each Clear.
 */
namespace Valraria.Model
{
    public class ProcessStageKey : MxEntityKeyBase
    {
        public const string ObjectName = "ProcessStage";
        public ProcessStageKey() : base(PropertyCode.Code)
        {
            this.EntityType = EntityType.ProcessStage;
        }
        public ProcessStageKey(KeySchema schema) : base(schema, PropertyCode.Code)
        { 
            this.EntityType = EntityType.ProcessStage;
        }
        public override void Clear()
        {
            base.Clear();
            // Runs after base.Clear so the cleared key still reports ProcessStage.
            this.EntityType = EntityType.ProcessStage;
        }
    }
}
