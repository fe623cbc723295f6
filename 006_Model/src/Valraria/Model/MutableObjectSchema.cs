/*
 * Schema for mutable object fields that is neither assignable nor queryable. It keeps a registry
 * of the targets it can resolve, limited by name to a fixed allowed list.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Valraria.Model
{
	public class MutableObjectSchema : MutableSchema
	{
		/// <summary>
		/// Initialize the MutableObjectSchema instance.
		/// </summary>
		/// <param name="ctx">The <see cref="IAccessContext"/>Interface</param>
		/// <param name="code">The schema code</param>
		public MutableObjectSchema(IAccessContext ctx, FieldCode code) : base("_mutableObject", ctx, code)
		{
			// restrict things 
			this.Assignable = false;
			this.Queryable = new string[] { };
			
			this.AllowedTargets = new string[] { "Default", "AbEntryKey", "AppointmentKey", "CustomKey", "LeadKey", "CaseKey",
						"OpportunityKey", "Note"};
		}

		public bool Register(MutableTarget target, bool force = false)
		{
			if (target.Name == null)
				return false;

			// Names are compared without case; force skips only this check, so duplicate names are
			// still refused below.
			if (!force && AllowedTargets.FirstOrDefault(c=> ModelHelpers.CaselessSysEqual(c , target.Name)) == null)
				return false;

			if (targets.FirstOrDefault(c => ModelHelpers.CaselessSysEqual(c.Name, target.Name)) != null)
				return false;

			targets.Add(target);

			return true;
		}
	}
}
