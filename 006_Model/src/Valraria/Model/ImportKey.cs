/*
 * Entity key for imports that carries the Import object name and entity type.
 */
namespace Valraria.Model
{
    public class ImportKey : MxEntityKeyBase
    {
        public ImportKey() : base(ObjectName)
        {
            EntityType = EntityType.Import;
        }

        public ImportKey(KeySchema schema) : base(schema, ObjectName)
        {
            EntityType = EntityType.Import;
        }

        public override void Clear()
        {
            // base.Clear runs first and the entity type is then set again, so a cleared key still
            // reports Import.
            base.Clear();
            EntityType = EntityType.Import;
        }

        //
        //	The import name that the user sees and understands
        //
        public const string ObjectName = "Import";
    }
}
