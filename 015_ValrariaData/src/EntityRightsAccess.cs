/*
 * Builds and stores per-entity access rights from owner flags and row-level rights rows. A
 * row-level rights object is created in the constructor and reused by the instance methods. Each
 * query on it first calls Clear and sets the three master fields to pick the entity. Reads first
 * resolve an entity key to an account, turn its owner flags into full and read lists, and then add
 * stored rows only when a flag leaves an owner id at "maxprop.none". Writes reconcile the stored
 * rows with two owner lists. Dispose releases the shared object.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using BridaTix;

namespace Valraria.Data
{
	public class EntityRightsAccess : MxAbAccess
	{
		/// <summary>
		/// Created in the constructor and used by every instance read and by Update. Cleanup
		/// releases it, so it must not be used after Dispose.
		/// </summary>
		private IRowLevelRights m_RowLevelRights;

		public EntityRightsAccess(IMaHost maHost, string loginString)
		{
			// If InitAbFields or CreateObject throws, the flag stays false and the finally block
			// disposes the base before the exception propagates.
			bool bConstructed = false;
			try
			{
				InitAbFields(ref maHost, loginString);
				m_RowLevelRights = (maHost.CreateObject(EntityRights.EntityRightsProgId, loginString) as IRowLevelRights);
				bConstructed = true;
			}
			finally
			{
				if (!bConstructed)
				{
					base.Dispose(true);
				}
			}
		}

		private void Cleanup()
		{
			MxAccess.ReleaseComObject(m_RowLevelRights);
		}

		/// <summary>
		/// Comparisons with "maxprop.none" ignore case. Example: usePrivateRights=1,
		/// ownerId="maxprop.none", ownerOnlyPrivate=1, entityOwner="u1" gives an empty full list
		/// and a read list of u1. Rows are still read, but only bit-1 rows are added, because
		/// entityOwner is not "maxprop.none".
		/// </summary>
		internal EntityRights ReadEntityRightsRecords(int entityType, int entityId, int entitySeq, int ownerOnlyPrivate, string entityOwner, int usePrivateRights, string ownerId)
		{
			EntityRights result = new EntityRights((EntityTypes)entityType, entityId, entitySeq);
			if (usePrivateRights == 0)
			{
				result.AddSingleFullAccessUser(EntityRights.MaxpropOwnerAccess);
			}
			else if (string.Compare(ownerId, "maxprop.none", true) != 0)
			{
				result.AddSingleFullAccessUser(ownerId);
			}
			bool readRows = false;
			if (ownerOnlyPrivate == 0)
			{
				result.AddSingleReadAccessUser(EntityRights.MaxpropOwnerAccess);
			}
			else
			{
				if (string.Compare(entityOwner, "maxprop.none", true) != 0)
				{
					result.AddSingleReadAccessUser(entityOwner);
				}
				// An ownerOnlyPrivate value other than 0 or 1 still adds entityOwner but never
				// starts a row read.
				if (ownerOnlyPrivate == 1 && string.Compare(entityOwner, "maxprop.none", true) == 0)
				{
					readRows = true;
				}
			}
			if (usePrivateRights == 1 && string.Compare(ownerId, "maxprop.none", true) == 0)
			{
				readRows = true;
			}
			if (readRows)
			{
				// Clear resets the object, and the three master fields then limit the select to
				// this entity's rows.
				m_RowLevelRights.Clear();
				m_RowLevelRights.Master_Table_Id = entityType;
				m_RowLevelRights.Master_Data_Machine_Id = entityId;
				m_RowLevelRights.Master_Sequence_Number = entitySeq;
				if (m_RowLevelRights.Select(0))
				{
					do
					{
						// Because of the else-if, a row with both bits set lands in at most one
						// list. It goes to full access only when ownerId is "maxprop.none".
						if ((m_RowLevelRights.Rights & 1) != 0 && string.Compare(ownerId, "maxprop.none", true) == 0)
						{
							result.AddSingleFullAccessUser(m_RowLevelRights.Owner_Id);
						}
						else if ((m_RowLevelRights.Rights & 2) != 0 && string.Compare(entityOwner, "maxprop.none", true) == 0)
						{
							result.AddSingleReadAccessUser(m_RowLevelRights.Owner_Id);
						}
					}
					while (m_RowLevelRights.GetNext());
					// EndSelect is reached only after a successful Select.
					m_RowLevelRights.EndSelect();
				}
			}
			return result;
		}

		/// <summary>
		/// Returns null unless the key carries one of the four listed prefixes. Otherwise the key's
		/// two values locate an account through the string overload.
		/// </summary>
		public EntityRights Read(string entityKey)
		{
			MxKey mxKey = new MxKey(entityKey);
			if (!mxKey.IsForObject(ContactRights.MaxpropContactKeyPrefix))
			{
				if (!mxKey.IsForObject(AddressRights.MaxpropAddressKeyPrefix))
				{
					if (!mxKey.IsForObject(CorporationRights.MaxpropCorporationKeyPrefix))
					{
						if (!mxKey.IsForObject(OpportunityRights.MaxpropMaxpropOpportunityKeyPrefix))
						{
							return null;
						}
					}
				}
			}
			return ReadEntityRightsRecords(mxKey.Value1, Convert.ToInt32(mxKey.Value2));
		}

		/// <summary>
		/// Rewrites the stored rows so they match the two lists: rows whose rights differ are
		/// updated, owners not yet stored are inserted, and stored owners that appear in either
		/// list are kept. Rights value 1 means full access and 2 means read access.
		/// </summary>
		// These forward to the reads and the write of the rights records.
		internal static void StoreFullaReadLevelSecurityForTaskRecord(IRowLevelRights rowLevelRights, int entityType, int entityMachineId, int entitySequenceNumber, StringCollection fullAccessList, StringCollection readAccessList)
		{
			UpdateEntityRightsRecords(rowLevelRights, (EntityTypes)entityType, entityMachineId, entitySequenceNumber, fullAccessList, readAccessList);
		}
		internal EntityRights HasFullReadAccess_Specified(int entityType, int entityId, int entitySeq, int ownerOnlyPrivate, string entityOwner, int usePrivateRights, string ownerId)
		{
			return ReadEntityRightsRecords(entityType, entityId, entitySeq, ownerOnlyPrivate, entityOwner, usePrivateRights, ownerId);
		}

		/// <summary>
		/// Works in three passes. It first loads the stored rows into a map from owner to rights.
		/// Then it classifies the list owners as new or changed, removing each matched owner from
		/// the map so that only unlisted owners remain. A second select deletes the remaining
		/// owners and updates the changed ones, and then new owners are inserted. Example: stored
		/// {a:1, b:2, c:1}, full [a,b], read [d] keeps a, updates b to 1, deletes c and inserts d
		/// with 2.
		/// </summary>
		internal static void UpdateEntityRightsRecords(IRowLevelRights rowLevelRights, EntityTypes entityType, int entityMachineId, int entitySequenceNumber, StringCollection fullAccessList, StringCollection readAccessList)
		{
			rowLevelRights.Clear();
			rowLevelRights.Master_Table_Id = (int)entityType;
			rowLevelRights.Master_Data_Machine_Id = entityMachineId;
			rowLevelRights.Master_Sequence_Number = entitySequenceNumber;
			NameValueCollection storedRights = new NameValueCollection();
			if (rowLevelRights.Select(0))
			{
				do
				{
					// NameValueCollection.Add on an existing key joins the values with a comma. An
					// owner with two rows therefore maps to a value such as "1,2".
					storedRights.Add(rowLevelRights.Owner_Id, rowLevelRights.Rights.ToString());
				}
				while (rowLevelRights.GetNext());
				rowLevelRights.EndSelect();
			}
			NameValueCollection changedRights = new NameValueCollection();
			NameValueCollection newRights = new NameValueCollection();
			// The loop runs only when a list holds at least one entry, so an empty list
			// adds no owners.
			if (fullAccessList.Count > 0)
			{
				foreach (string owner in fullAccessList)
				{
					if (storedRights[owner] == null)
					{
						newRights.Add(owner, "1");
						continue;
					}
					if (storedRights[owner] != "1")
					{
						changedRights.Add(owner, "1");
					}
					// Removing the owner marks its stored row as wanted. Whatever is left in
					// storedRights is deleted in the second pass.
					storedRights.Remove(owner);
				}
			}
			if (readAccessList.Count > 0)
			{
				foreach (string owner in readAccessList)
				{
					if (storedRights[owner] == null)
					{
						newRights.Add(owner, "2");
						continue;
					}
					if (storedRights[owner] != "2")
					{
						changedRights.Add(owner, "2");
					}
					storedRights.Remove(owner);
				}
			}
			// The first select has ended, so the filter is set again before the rows are walked
			// for deletes and updates.
			rowLevelRights.Clear();
			rowLevelRights.Master_Table_Id = (int)entityType;
			rowLevelRights.Master_Data_Machine_Id = entityMachineId;
			rowLevelRights.Master_Sequence_Number = entitySequenceNumber;
			if (rowLevelRights.Select(0))
			{
				do
				{
					// The delete check comes first, so an owner left in storedRights is never
					// updated.
					if (storedRights[rowLevelRights.Owner_Id] != null)
					{
						rowLevelRights.Delete();
					}
					else if (changedRights[rowLevelRights.Owner_Id] != null)
					{
						rowLevelRights.Rights = Convert.ToInt32(changedRights[rowLevelRights.Owner_Id]);
						rowLevelRights.Update();
					}
				}
				while (rowLevelRights.GetNext());
				rowLevelRights.EndSelect();
			}
			// Inserts run after EndSelect. Each one resets the object and sets the master fields,
			// owner and rights for one new row.
			string[] allKeys = newRights.AllKeys;
			for (int i = 0; i < allKeys.Length; i++)
			{
				string owner = allKeys[i];
				rowLevelRights.Clear();
				rowLevelRights.Master_Table_Id = (int)entityType;
				rowLevelRights.Master_Data_Machine_Id = entityMachineId;
				rowLevelRights.Master_Sequence_Number = entitySequenceNumber;
				rowLevelRights.Owner_Id = owner;
				rowLevelRights.Rights = Convert.ToInt32(newRights[owner]);
				rowLevelRights.Insert();
			}
		}

		/// <summary>
		/// Writes through the instance's shared rights object, using the lists held in the given
		/// EntityRights.
		/// </summary>
		public void Update(EntityRights entityRights)
		{
			UpdateEntityRightsRecords(m_RowLevelRights, (EntityTypes)entityRights.m_EntityType, entityRights.m_EntityId, entityRights.m_EntitySeq, entityRights.m_FullAccessList, entityRights.m_ReadAccessList);
		}

		/// <summary>
		/// Both ref flags are assigned on every return path, and full permission always comes with
		/// read permission. A key that Read cannot resolve gives false and false.
		/// </summary>
		public void CheckUserAccessRights(string entityKey, string userKey, ref bool fullPermission, ref bool readPermission)
		{
			EntityRights entityRights;
			if ((entityRights = Read(entityKey)) != null)
			{
				string userId = User.GetUserIdFromKey(userKey);
				// A group-members object is created per call for the "domain." checks and released
				// once both lists have been tested.
				IGroupMembers oGmTemp = m_pMaHost.CreateObject("MaGroupMembers.GroupMembers", m_sLoginString) as IGroupMembers;
				if (_UserOrGroupExists(userId, entityRights.m_FullAccessList, oGmTemp))
				{
					readPermission = true;
					fullPermission = true;
				}
				else if (_UserOrGroupExists(userId, entityRights.m_ReadAccessList, oGmTemp))
				{
					fullPermission = false;
					readPermission = true;
				}
				else
				{
					readPermission = false;
					fullPermission = false;
				}
				MxAccess.ReleaseComObject(oGmTemp);
				return;
			}
			readPermission = false;
			fullPermission = false;
		}

		/// <summary>
		/// Finds the account by client id and contact number. On a match, its flags and owner ids
		/// feed the flag overload with entity type 1; on no match it returns null. Private-entry
		/// retrieval is switched back off and the account is released in both cases.
		/// </summary>
		internal EntityRights ReadEntityRightsRecords(string entityPrefixSeqNoMachId, int entityNumber)
		{
			IAccount account = m_pMaHost.CreateObject("MaObjAccess.Account", m_sLoginString) as IAccount;
			account.RetrievePrivateEntries(true);
			account.Clear();
			account.Client_Id = entityPrefixSeqNoMachId;
			account.Contact_Number = entityNumber;
			EntityRights result;
			if (account.Select(1))
			{
				result = this.ReadEntityRightsRecords(1, account.Data_Machine_Id, account.Sequence_Number, account.ReadPriv, account.ReadOnly_Id, account.Private, account.Owner_Id);
				account.EndSelect();
			}
			else
			{
				result = null;
			}
			account.RetrievePrivateEntries(false);
			MxAccess.ReleaseComObject(account);
			return result;
		}

		/// <summary>
		/// Groups every rights row with master table 1 that matches the account condition. The key
		/// is machine id and sequence joined by a dot, so machine 12 and sequence 345 give
		/// "12.345". The local variable refers to the same shared object as m_RowLevelRights.
		/// </summary>
		internal Dictionary<string, List<EntityRightsRecord>> ReadAllEntityRightsRecords(IAccount objAccount)
		{
			Dictionary<string, List<EntityRightsRecord>> dictionary = new Dictionary<string, List<EntityRightsRecord>>();
			IRowLevelRights rowLevelRights = m_RowLevelRights;
			rowLevelRights.Clear();
		    rowLevelRights.Master_Table_Id = 1;
		    if (m_RowLevelRights.SelectWithAccountCondition(objAccount))
		    {
		        do
		        {
		            string key = m_RowLevelRights.Master_Data_Machine_Id + "." +
		                         Convert.ToString(m_RowLevelRights.Master_Sequence_Number);
		            List<EntityRightsRecord> list;
		            if (!dictionary.ContainsKey(key))
		            {
		                list = new List<EntityRightsRecord>();
		                dictionary.Add(key, list);
		            }
		            else
		            {
		                list = dictionary[key];
		            }
		            EntityRightsRecord item = new EntityRightsRecord(m_RowLevelRights.Rights, m_RowLevelRights.Owner_Id);
		            list.Add(item);
		        } while (m_RowLevelRights.GetNext());

		        m_RowLevelRights.EndSelect();
		    }

		    return dictionary;
		}

		/// <summary>
		/// Applies the same flag rules as the querying overload but takes preloaded records, such
		/// as one list from ReadAllEntityRightsRecords. A null list adds no row owners.
		/// </summary>
		internal EntityRights ReadEntityRightsRecords(List<EntityRightsRecord> entityRightsRecords, int entityType, int entityId, int entitySeq, int ownerOnlyPrivate, string entityOwner, int usePrivateRights, string ownerId)
		{
			EntityRights result = new EntityRights((EntityTypes)entityType, entityId, entitySeq);
			if (usePrivateRights == 0)
			{
				result.AddSingleFullAccessUser(EntityRights.MaxpropOwnerAccess);
			}
			else if (string.Compare(ownerId, "maxprop.none", true) != 0)
			{
				result.AddSingleFullAccessUser(ownerId);
			}
			bool readRecords = false;
			if (ownerOnlyPrivate == 0)
			{
				result.AddSingleReadAccessUser(EntityRights.MaxpropOwnerAccess);
			}
			else
			{
				if (string.Compare(entityOwner, "maxprop.none", true) != 0)
				{
					result.AddSingleReadAccessUser(entityOwner);
				}
				if (ownerOnlyPrivate == 1 && string.Compare(entityOwner, "maxprop.none", true) == 0)
				{
					readRecords = true;
				}
			}
			if (usePrivateRights == 1 && string.Compare(ownerId, "maxprop.none", true) == 0)
			{
				readRecords = true;
			}
			if (readRecords && entityRightsRecords != null)
			{
				using (List<EntityRightsRecord>.Enumerator enumerator = entityRightsRecords.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						EntityRightsRecord entityRightsRecord = enumerator.Current;
						if ((entityRightsRecord.Rights & 1) != 0 && string.Compare(ownerId, "maxprop.none", true) == 0)
						{
							result.AddSingleFullAccessUser(entityRightsRecord.Owner_Id);
						}
						else if ((entityRightsRecord.Rights & 2) != 0 && string.Compare(entityOwner, "maxprop.none", true) == 0)
						{
							result.AddSingleReadAccessUser(entityRightsRecord.Owner_Id);
						}
					}
				}
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool _UserOrGroupExists(string userId, StringCollection usersOrGroups, IGroupMembers oGmTemp)
		{
			// An entry equal to MaxpropOwnerAccess grants any user. StringCollection.Contains
			// compares with case, so the user id must match exactly.
			if (usersOrGroups.Contains(EntityRights.MaxpropOwnerAccess) || usersOrGroups.Contains(userId))
			{
				return true;
			}
			foreach (string current in usersOrGroups)
			{
				// Only entries starting with "domain." are looked up as groups. The first group
				// whose select finds this user returns true, and EndSelect is called only after
				// that successful select.
				if (current.StartsWith("domain."))
				{
					oGmTemp.Clear();
					oGmTemp.Original_Group_Id = current;
					oGmTemp.User_Id = userId;
					if (oGmTemp.Select(1))
					{
						oGmTemp.EndSelect();
						return true;
					}
				}
			}
			return false;
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Cleanup runs inside try so that the base is still disposed if releasing the shared
			// object throws.
			if (disposing)
			{
				try
				{
					this.Cleanup();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
