/*
 * Key for an independent custom table record, stored under the PK field and always tagged with
 * EntityType.CustomTable.
 */
namespace Valraria.Model
{
    /// <summary>
    /// Represents a generic object id.
    /// </summary>
    public class CustomKey : MxEntityKeyBase
    {
        public new const string ObjectName = "CustomIndependent";

        public CustomKey() : base("PK") {
            base.EntityType = EntityType.CustomTable;
        }

        public CustomKey(MxFieldSchema schema) : base(schema, "PK")
        {
            base.EntityType = EntityType.CustomTable;
        }

        public CustomKey(string id, int number)
            : base("PK")
        {
            base.EntityType = EntityType.CustomTable;
            // A failed assignment of id and number stops construction with an exception, so no
            // partial key is returned.
            if (!this.Assign(id, number))
                throw new System.InvalidProgramException();
        }

        public override void Clear()
        {
            base.Clear();
            // Setting the entity type after base.Clear makes a cleared key still carry
            // CustomTable.
            base.EntityType = EntityType.CustomTable;
        }
    }

}
