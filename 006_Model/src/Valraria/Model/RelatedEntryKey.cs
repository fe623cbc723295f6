/*
 * Key type for RelatedEntry entities: both constructors pass the fixed object name "RelatedEntry"
 * to the base key and set EntityType to RelatedEntry, and Clear puts that entity type back after
 * the base reset empties the key.
 */
using Valraria.Collections;
namespace Valraria.Model
{
    /// <summary>
    /// RelatedEntry Key.
    /// </summary>
    public class RelatedEntryKey : MxEntityKeyBase
    {
        public const string ObjectName = "RelatedEntry";

        #region ctor
        public RelatedEntryKey() : base(ObjectName) { EntityType = EntityType.RelatedEntry; }
        public RelatedEntryKey(KeySchema schema) : base(schema, ObjectName) { EntityType = EntityType.RelatedEntry; }
        #endregion

        #region Overrides

        public override void Clear()
        {
            base.Clear();
            EntityType = EntityType.RelatedEntry;
        }
        #endregion
    }
}
