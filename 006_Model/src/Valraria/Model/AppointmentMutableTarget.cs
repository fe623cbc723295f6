/*
 * Resolves appointment references for mutable values: it claims a Mutable holding an appointment
 * object or an AppointmentKey anchor. Every search gets a new IAppointmentSearcher from the
 * supplied factory and disposes it afterwards. A single lookup returns the first match or null,
 * and an enum lookup returns all matches for the field's keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

namespace Valraria.Model
{
	public abstract class AppointmentMutableTarget : MutableTarget
	{
		public AppointmentSchema Schema { get; protected set; }

		protected Func<IAppointmentSearcher> searcherCreator;

		public AppointmentMutableTarget(AppointmentSchema schema, Func<IAppointmentSearcher> searcherCreator) 
			: base( "Appointment", "Appt")
		{
			this.Schema = schema;
			this.searcherCreator = searcherCreator;
		}

		

		public override bool CanHandle(Mutable o)
		{
			// An attached object decides alone; the anchor is checked only when Object is null.
			return o.Object != null ? o.Object is IAppointmentObject : (o.Anchor!=null && o.Anchor is AppointmentKey);
		}

		public override IValue Search(Mutable o, IScope scope)
		{
			var anchor = (o.Anchor as AppointmentKey);
			{
				using (var searcher = searcherCreator())
				{
					Clause clause = new MxEntityKeyClause("Ids", Schema["Key"] as KeySchema, anchor);

					if (searcher.Read(this.Schema, scope, clause, 1))
					{
						return searcher.FirstOrDefault();
					}
				}
				return null;
			}
		}

		public override IEnumerable<IValue> Search(MutableEnumField fld, IScope scope)
		{
			var userIds = MutableEnumField.GetKeys<AppointmentKey>(fld);
			// A null or empty key list yields null, not an empty sequence.
			if(userIds?.Count() > 0) {
				using (var searcher = searcherCreator())
				{
					Clause clause = new MxEntityKeyClause("Ids", Schema["Key"] as KeySchema, userIds);

					// The results are copied inside the using block, so the searcher is never
					// enumerated after it is disposed.
					if (searcher.Read(this.Schema, scope, clause, 0))
					{
						return searcher.ToList();
					}
				}
			}
			return null;
		}
	}

}
