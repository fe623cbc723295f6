/*
 * Entity key named by ObjectName "SalesProcess" with EntityType SalesProcess. Each constructor
 * sets the type, and Clear restores it after base.Clear, so a cleared key keeps its type.
 */
namespace Valraria.Model
{
    public class SalesProcessKey : MxEntityKeyBase
    {
        public const string ObjectName = @"SalesProcess";


        public SalesProcessKey() : base(ObjectName)
        {
            EntityType = EntityType.SalesProcess;
        }

        public SalesProcessKey(KeySchema schema) : base(schema, ObjectName)
        {
            EntityType = EntityType.SalesProcess;
        }

        public override void Clear()
        {
            base.Clear();
            EntityType = EntityType.SalesProcess;
        }
    }
}
