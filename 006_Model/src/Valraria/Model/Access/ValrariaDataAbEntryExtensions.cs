/*
 * Builds a two-level security descriptor for an address book entry: the owner and read-access keys
 * become user ids, and when either is a multi key the real lists are read lazily from an
 * IRecordSource created from the access context. Both resolvers write the shared FullAccessList
 * and ReadAccessList fields, so when both keys are multi, whichever runs first fills both lists.
 * Once a list is non-empty its resolver skips the read and returns it as is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valraria.Model.Security;

namespace Valraria.Model.Access
{
	public static class ValrariaDataAbEntryExtensions 
	{
		public static ISecDescriptor2LvlEx GetSecDescriptor(this Valraria.Data.AbEntry abe, IAccessContext ctx)
		{
			return new SecDescriptor2LvlEx( abe, ctx );
		}
		
		public class SecDescriptor2LvlEx : ISecDescriptor2LvlEx
		{
			protected IAccessContext AccessContext;
			protected string fullAccess;
			protected string readAccess;
			protected bool faMulti;
			protected bool raMulti;
			protected string key;
			protected List<string> FullAccessList;
			protected List<string> ReadAccessList;
			public IEnumerable<String> FullAccess { get { return ResolveFullAccess(); } }
			public IEnumerable<String> ReadAccess { get { return ResolveReadAccess(); } }

			public SecDescriptor2LvlEx( Valraria.Data.AbEntry o, IAccessContext ctx )
			{
				AccessContext = ctx;
				fullAccess = Valraria.Data.User.GetUserIdFromKey(o.Owner.Value);
				readAccess = Valraria.Data.User.GetUserIdFromKey(o.ReadAccess.Value);
				// These flags choose between reading lists from the record source and using the
				// single id stored on the entry.
				faMulti=UidKey.IsMulti(fullAccess);
				raMulti=UidKey.IsMulti(readAccess);
				key=((Valraria.Data.MxObject)o).Key;
				FullAccessList = new List<string>();
				ReadAccessList = new List<string>();
			}
			
			internal IEnumerable<string> ResolveFullAccess()
			{
				if ( !hasFullAccess )
				{
					if ( faMulti )
					{
						using(var sjd = AccessContext.CreateAccess<IRecordSource>())
						{
							if ( raMulti )
								sjd.Read( key, out FullAccessList, out ReadAccessList );
							else
								sjd.ReadSegments( key, out FullAccessList );
						}
						// A null or empty full list gets one fallback string-table entry, so
						// hasFullAccess turns true and later calls do not query again.
						if ( FullAccessList==null )
							FullAccessList = new List<string>();
						if ( FullAccessList.Count==0 )
							FullAccessList.Add(StringTableLoader.GetString(36020));
						if ( raMulti )
						{
							if ( ReadAccessList==null )
								ReadAccessList = new List<string>();
							// When no read list was stored, readers default to everyone with full
							// access.
							if ( ReadAccessList.Count == 0 )
								ReadAccessList.AddRange( FullAccessList );
						}
					}
					else
					if ( UidKey.IsPublic(fullAccess) )
						FullAccessList.Add( UidKey.Public.Uid );
					else
						FullAccessList.Add( fullAccess );
				}
				return FullAccessList;
			}
			
			internal IEnumerable<string> ResolveReadAccess()
			{
				if ( !hasReadAccess )
				{
					if ( raMulti )
					{
						using(var sjd = AccessContext.CreateAccess<IRecordSource>())
						{
							if ( faMulti )
							{
								sjd.Read( key, out FullAccessList, out ReadAccessList );
								if ( FullAccessList==null )
									FullAccessList = new List<string>();
								if ( FullAccessList.Count==0 )
									FullAccessList.Add(StringTableLoader.GetString(36020));
							}
							else
								sjd.ReadLabels( key, out ReadAccessList );
						}
						if ( ReadAccessList==null )
							ReadAccessList = new List<string>();
						// This goes through the FullAccess property, so full access is resolved
						// first if it has not been yet.
						if ( ReadAccessList.Count == 0 )
							ReadAccessList.AddRange( FullAccess );
					}
					else
					if ( UidKey.IsPublic(readAccess) )
						ReadAccessList.Add( UidKey.Public.Uid );
					else
						ReadAccessList.Add( readAccess );
				}
				return ReadAccessList;
			}
			
			/// <summary>
			/// These checks drive the caching; a list left empty is resolved again on the next
			/// call.
			/// </summary>
			protected bool hasFullAccess { get { return FullAccessList!=null && FullAccessList.Count()>0; } }
			protected bool hasReadAccess { get { return ReadAccessList!=null && ReadAccessList.Count()>0; } }
		}
	}
}
