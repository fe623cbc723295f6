/*
 * Maps an entity name to the schema class for it. It compares the FieldCode's ID without regard to
 * case and returns null for any name it does not list.
 */
namespace QuaneTec.Client.Object
{
	public static class SchemaFactory
	{
		/// <summary>
		/// The name is given a leading "/" to form the field code; for example "Case" becomes
		/// FieldCode("/Case").
		/// </summary>
		public static MxSchema Create(MxEnvironment e, string ename)
		{
			return Create(e, new FieldCode("/" + ename));
		}

		public static MxSchema Create(MxEnvironment e, FieldCode code)
		{
			MxSchema s = null;
			if (MX.CaselessSysEqual("AbEntry", code.ID))
			{
				s = new AbEntrySchema(e, code);
			}
			else if (MX.CaselessSysEqual("Opportunity", code.ID))
			{
				s = new OpportunitySchema(e, code);
			}
			else if (MX.CaselessSysEqual("Case", code.ID))
			{
				s = new CaseSchema(e, code);
			}
			else if (MX.CaselessSysEqual("ProductSetup", code.ID))
			{
				s = new ProductSetupSchema(e, code);
			}
			else if (MX.CaselessSysEqual("NotificationSetup", code.ID))
			{
				s = new NotificationSetupSchema(e, code);
			}
			else if (MX.CaselessSysEqual("NotificationMesage", code.ID))
			{
				s = new NotificationEventSchema(e, code);
			}
			else if (MX.CaselessSysEqual("Schema", code.ID))
			{
				s = new SchemaEntrySchema(e, code);
			}
			else if (MX.CaselessSysEqual("AuditLog", code.ID))
			{
				s = new AuditLogSchema(e, code);
			}
			else if (MX.CaselessSysEqual("Note", code.ID))
			{
				s = new NoteSchema(e, code);
			}
			else if (MX.CaselessSysEqual("Lead", code.ID))
			{
				s = new LeadSchema(e, code);
			}
			// Callers must handle the null that comes back for an unlisted ID.
			return s;
		}
	}
}
