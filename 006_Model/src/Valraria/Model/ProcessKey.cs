/*
 * Key type for Process entities: both constructors pass the fixed object name "Process" to the
 * base key and set EntityType to Process, and Clear restores that entity type after the base
 * reset.
 */
namespace Valraria.Model
{
    /// <summary>
    /// Process Key.
    /// </summary>
    public class ProcessKey : MxEntityKeyBase
    {
        public const string ObjectName = "Process";

        #region ctor
        public ProcessKey() : base(ObjectName) { EntityType = EntityType.Process; }
        public ProcessKey(KeySchema schema) : base(schema, ObjectName) { EntityType = EntityType.Process; }
        #endregion

        #region Overrides

        public override void Clear()
        {
            base.Clear();
            EntityType = EntityType.Process;
        }
        #endregion
    }
}
