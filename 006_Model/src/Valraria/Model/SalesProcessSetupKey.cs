/*
 * Entity key with the same ObjectName "SalesProcess" and EntityType SalesProcess as
 * SalesProcessKey. The constructors set the type, and Clear restores it after base.Clear resets
 * the key.
 */
namespace Valraria.Model
{
    public class SalesProcessSetupKey : MxEntityKeyBase
    {
        public const string ObjectName = @"SalesProcess";


        public SalesProcessSetupKey() : base(ObjectName)
        {
            EntityType = EntityType.SalesProcess;
        }

        public SalesProcessSetupKey(KeySchema schema) : base(schema, ObjectName)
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
