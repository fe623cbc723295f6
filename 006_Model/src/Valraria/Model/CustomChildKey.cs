/*
 * Key for custom child table entries: every constructor and Clear set its entity type to
 * CustomChildTable.
 */
namespace Valraria.Model
{
	public partial class CustomChildKey: MxEntityKeyBase
	{
		public const string ObjectName = "CustomChild";
		public CustomChildKey() 
			: base(EntityTypeStr)
		{
			EntityType = Valraria.Model.EntityType.CustomChildTable;
		}

		public CustomChildKey(MxFieldSchema schema)
			: base(schema, EntityTypeStr)
		{
            EntityType = Valraria.Model.EntityType.CustomChildTable;
		}

		public CustomChildKey(string id, int number)
			: base(EntityTypeStr)
		{
            EntityType = Valraria.Model.EntityType.CustomChildTable;
            // The id and number constructor throws InvalidProgramException when Assign rejects
            // them.
            if (!Assign(id, number))
				throw new System.InvalidProgramException();
		}
        #region Overridden Methods

		public override void Clear()
		{
			// The entity type is set again after the base reset.
			base.Clear();
            EntityType = Valraria.Model.EntityType.CustomChildTable;
		}
		#endregion
	}
}
