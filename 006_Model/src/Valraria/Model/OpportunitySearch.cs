/*
 * Runs an opportunity query against the data layer and exposes the results as opportunity objects.
 * Read checks read permission, turns the clause into a query string, and reads either the full
 * list with user-defined fields or the plain list. It then appends the default entries named by
 * the query handler. Read keeps the list, schema and scope in fields that the enumerator uses
 * later, so Read must run before enumerating; until then enumeration yields nothing. Paging is not
 * supported.
 */
using System;
using System.Collections.Generic;
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Old = Valraria;

namespace Valraria.Model
{
	internal class OpportunitySearch : OpportunityObjectMapper, IOpportunitySearcher
  {
		public ErrorCode LastErrorCode { get; protected set; }

		protected OpportunityList opportunityList;
		protected OpportunitySchema opportunitySchema;
		protected IScope searchScope;

		public OpportunitySearch(AccessContext c, Action<IOpportunitySearcher> init = null) : base(c)
		{
			LastErrorCode = ErrorCode.Unknown2;

			if (init != null)
			{
				// The callback runs after the error code is set, so it sees Unknown2.
				init(this);
			}
		}

		public bool Read(OpportunitySchema schema, IScope scope, Clause q, int top)
		{
			return Read(schema, scope, q, new ReadOption(top));
		}

		public bool Read(OpportunitySchema sch, IScope scope, Clause q, ReadOption options)
		{
			#region precondition
			LastErrorCode = ErrorCode.Unknown;

			bool userHasAccess = accessContext.Security.OpportunityHandler.CanRead();
			// Returning here leaves any list, schema and scope from an earlier Read in place.
			if (!userHasAccess)
			{
				LastErrorCode = ErrorCode.UserHasNoAccess;
				return false;
			}
			#endregion

			var query = new EntryQueryHandler(accessContext, dateTimeContext);
			var schInfo = new PartnerFieldEvaluator(sch);
			schInfo.Evaluate(scope);

			var queryStr = query.Do(q);

			// read list from data layer
			try
			{
				// Schemas with user-defined fields need the full read to fetch their values.
				if (schInfo.HasUdfs)
				{
					opportunityList = OpportunityAccessor.ReadListFull(queryStr, schInfo.Udfs, options.Top);
				}
				else
				{
					opportunityList = OpportunityAccessor.ReadList(queryStr, options.Top);
				}
			}
			catch (Exception ex)
			{
				throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, sch, ex);
			}

			// read default opportunity entries from data layer
			foreach (var entryKey in query.defaultEntryUserKeys)
			{
				DefaultOpportunityEntry entry = null;

				try
				{
					entry = OpportunityAccessor.ReadDefaultOpportunityEntry(entryKey, false);
				}
				catch (Exception ex)
				{
					throw new DataLayerException(
						ErrorCode.ReadFailValrariaDataLayer, sch, "No default opportunity entry", ex);
				}

				if (entry != null)
				{
					// The list read can leave the field null, so it is created here before default
					// entries are added.
					if (opportunityList == null)
					{
						opportunityList = new OpportunityList();
					}

					opportunityList.Add(entry);
				}
			}

			opportunitySchema = sch;

			searchScope = scope;
			LastErrorCode = ErrorCode.Ok;
			// Ok with false means the query ran but matched nothing.
			return opportunityList != null && opportunityList.Count > 0;
		}

		public bool IsPagingSupported()
		{
			return false;
		}

		public string GetNextPageKey(ReadOption options)
		{
			return null;
		}

		public IEnumerator<IOpportunityObject> GetEnumerator()
		{
			if (opportunityList != null)
			{
				foreach (Opportunity me in opportunityList)
				{
					// save the key for faster refetch
					var key = opportunitySchema[FieldNames.Key].CreateObject<OpportunityKey>();
					if (!key.TryParse(me.Key))
					{
						// A bad key aborts the whole enumeration part-way.
						throw new InvalidKeyException();
					}

					var meObj = opportunitySchema.CreateObject<OpportunityObject>();
					meObj.ResetKey(key);

					// Only the fields in the scope saved by Read are copied.
					ApplyScopedFields(me, searchScope, meObj);
					yield return meObj;
				}
			}
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
