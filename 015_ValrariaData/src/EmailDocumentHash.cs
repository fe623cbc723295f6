/*
 * Wraps one email-document-hash record and moves its values to and from the BridaTix
 * IEmailDocumentHash COM record, keeps lists of such records, and runs the queries that connect
 * hashed messages and addresses to contacts. EmailDocumentHashAccess holds one COM record and
 * reuses it for every call: each operation clears it, sets filter fields, selects, walks rows with
 * GetNext and ends the select. Rows are copied into EmailDocumentHash objects through Set, or
 * turned into contact entry keys by looking up the account that each hash refers to. Get is the
 * opposite direction, used before an insert.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using System.Text;
using BridaTix;


namespace Valraria.Data
{
	// What a hash record's HashValue holds (its Record_Type): the reserved document hashes and
	// the hashes of external e-mail addresses.
	internal enum EmailDocumnetHashType { Reserved = 0, ExternalEmailAddress = 4 }

	[Serializable]
	class EmailDocumentHash : MxAbObject
	{
		/* the built-in Key is record_id */
		protected int m_RecordId;

		internal MxString ClientId;
		internal MxString CreatorId;
		internal MxString EmailAddress;
		internal MxInteger ContactNumber;
		internal MxInteger EntityType;
		internal MxInteger RecordType;
		internal MxInteger RefDataMachineId;
		internal MxInteger RefSequenceNumber;
		/// <summary>
		/// Raw hash bytes; not part of FieldList, so it is handled only by Set, Get and Reset.
		/// </summary>
		internal byte[] HashValue;

		protected virtual string ObjectName
		{
			// UpdateKey writes this as the object name of the key, so key strings found in lists
			// carry it.
			get { return "EmailDocumentHash"; }
		}

		public EmailDocumentHash() : base()
		{
			// If Reset throws, bOk stays false and the finally block disposes the half-built
			// object before the exception propagates.
			bool bOk = false;
			try
			{
				Reset();
				bOk = true;
			}
			finally
			{
				if (!bOk)
				{
					Dispose(true);
				}
			}
		}

		/// <summary>
		/// Parses a key string with MxKey and takes its value as the record id, then rebuilds m_key
		/// so key and id agree.
		/// </summary>
		public override void ResetKey(string keyStr)
		{
			MxKey key = new MxKey(keyStr);
			m_RecordId = Convert.ToInt32(key.Value);
			UpdateKey();
		}

		/// <summary>
		/// specify how to interpret the HashValue property 
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		internal static EmailDocumentHash Create(int type)
		{
			// The type is set after construction because the constructor's Reset sets RecordType
			// back to 0.
			EmailDocumentHash obj = new EmailDocumentHash();
			obj.RecordType.m_iValue = type;
			return obj;
		}

		/// <summary>
		/// The first call creates each field and adds it to FieldList; later calls only zero or
		/// empty the values, so FieldList never receives the same field twice. populateFieldLabels
		/// picks between the never-published label and an empty label.
		/// </summary>
		internal virtual void Reset()
		{
			m_RecordId = 0;

			if (RecordType == null)
			{
				RecordType = new MxInteger("RecordType", populateFieldLabels ? MxAbObject.NEVER_PUBLISHED_FIELD_LABEL : "", 1, 4, true);
				FieldList.Add(RecordType);
			}
			else
			{
				RecordType.m_iValue = 0;
			}

			if (RefDataMachineId == null)
			{
				RefDataMachineId = new MxInteger("RefDataMachineId", populateFieldLabels ? MxAbObject.NEVER_PUBLISHED_FIELD_LABEL : "", int.MinValue, int.MaxValue, true);
				FieldList.Add(RefDataMachineId);
			}
			else
			{
				RefDataMachineId.m_iValue = 0;
			}

			if (RefSequenceNumber == null)
			{
				RefSequenceNumber = new MxInteger("RefSequenceNumber", populateFieldLabels ? MxAbObject.NEVER_PUBLISHED_FIELD_LABEL : "", 0, int.MaxValue, true);
				FieldList.Add(RefSequenceNumber);
			}
			else
			{
				RefSequenceNumber.m_iValue = 0;
			}

			if (ClientId == null)
			{
				ClientId = new MxString("ClientId", populateFieldLabels ? MxAbObject.NEVER_PUBLISHED_FIELD_LABEL : "", 0, 60, false);
				FieldList.Add(ClientId);
			}
			else
			{
				ClientId.m_sValue = "";
			}

			if (ContactNumber == null)
			{
				ContactNumber = new MxInteger("ContactNumber", populateFieldLabels ? MxAbObject.NEVER_PUBLISHED_FIELD_LABEL : "", 0, 59999, false);
				FieldList.Add(ContactNumber);
			}
			else
			{
				ContactNumber.m_iValue = 0;
			}

			if (EntityType == null)
			{
				EntityType = new MxInteger("EntityType", populateFieldLabels ? MxAbObject.NEVER_PUBLISHED_FIELD_LABEL : "", 0, 99, false);
				FieldList.Add(EntityType);
			}
			else
			{
				EntityType.m_iValue = 0;
			}

			if (CreatorId == null)
			{
				CreatorId = new MxString("CreatorId", populateFieldLabels ? MxAbObject.NEVER_PUBLISHED_FIELD_LABEL : "", 0, 12, true);
				FieldList.Add(CreatorId);
			}
			else
			{
				CreatorId.m_sValue = "";
			}

			if (EmailAddress == null)
			{
				EmailAddress = new MxString("EmailAddress", populateFieldLabels ? MxAbObject.NEVER_PUBLISHED_FIELD_LABEL : "", 0, 128, true);
				FieldList.Add(EmailAddress);
			}
			else
			{
				EmailAddress.m_sValue = "";
			}

			HashValue = null;
		}

		/// <summary>
		/// Must run after any change to m_RecordId, or lookups by key string will still see the old
		/// id.
		/// </summary>
		internal virtual void UpdateKey()
		{
			m_key.ObjectName = this.ObjectName;
			m_key.Value = m_RecordId.ToString();
		}

		// utility methods
		internal void PopulateEA(ref BridaTix.IEmailDocumentHash r)
		{
			// Builds the key string from this object's own key and passes it to the static
			// overload.
			PopulateEA(ref r, m_key.ToString());
		}

		/// <summary>
		/// Only Record_Id is written, so a following Select(SELECT_SINGLE) filters on the record id
		/// alone.
		/// </summary>
		internal static void PopulateEA(ref BridaTix.IEmailDocumentHash r, string keyStr)
		{
			MxKey key = new MxKey(keyStr);
			r.Record_Id = Convert.ToInt32(key.Value);
		}

		/// <summary>
		/// Read from MaEmailAccess
		/// </summary>
		/// <param name="r"></param>
		/// <returns></returns>
		internal virtual bool Set(BridaTix.IEmailDocumentHash r)
		{
			// Copies every column, including RecordType, so a value given to Create is replaced by
			// the row's own type.
			m_RecordId = r.Record_Id;

			RecordType.m_iValue = r.Record_Type;
			RefDataMachineId.m_iValue = r.Ref_Data_Machine_Id;
			RefSequenceNumber.m_iValue = r.Ref_Sequence_Number;
			HashValue = (byte[]) r.HashValue;
			ClientId.m_sValue = r.Client_Id;
			ContactNumber.m_iValue = r.Contact_Number;
			EntityType.m_iValue = r.Entity_Type;
			CreatorId.m_sValue = r.Creator_Id;
			EmailAddress.m_sValue = r.Email_Address;

			// Refreshes the key from the record id read from the row.
			UpdateKey();	

			return true;
		}

		/// <summary>
		/// Write to MaEmailAccess for insertion or update.
		/// </summary>
		/// <param name="r"></param>
		/// <returns></returns>
		internal virtual bool Get(BridaTix.IEmailDocumentHash r, bool bRelationOnly, ref bool changed)
		{
			// Each FieldPublicEqual call may set changed; it starts false so the caller learns
			// whether any compared field differed.
			changed = false;

			// With bRelationOnly, record id, client id, contact number and entity type are not
			// written, leaving those record fields as Clear left them.
			if (!bRelationOnly)
			{
				if (FieldPublicEqual(r.Record_Id, m_RecordId, ref changed))
				{
					r.Record_Id = m_RecordId;
				}
			}

			if (FieldPublicEqual(r.Record_Type, RecordType.m_iValue, ref changed))
			{
				r.Record_Type = RecordType.m_iValue;
			}

			if (FieldPublicEqual(r.Ref_Data_Machine_Id, RefDataMachineId.m_iValue, ref changed))
			{
				r.Ref_Data_Machine_Id = RefDataMachineId.m_iValue;
			}

			if (FieldPublicEqual(r.Ref_Sequence_Number, RefSequenceNumber.m_iValue, ref changed))
			{
				r.Ref_Sequence_Number = RefSequenceNumber.m_iValue;
			}

			if (!bRelationOnly)
			{
			if (FieldPublicEqual(r.Client_Id, ClientId.m_sValue, ref changed))
			{
				r.Client_Id = ClientId.m_sValue;
			}
			}

			if (!bRelationOnly)
			{
			if (FieldPublicEqual(r.Contact_Number, ContactNumber.m_iValue, ref changed))
			{
				r.Contact_Number = ContactNumber.m_iValue;
			}
			}

			if (!bRelationOnly)
			{
			if (FieldPublicEqual(r.Entity_Type, EntityType.m_iValue, ref changed))
			{
				r.Entity_Type = EntityType.m_iValue;
			}
			}

			if (FieldPublicEqual(r.Creator_Id, CreatorId.m_sValue, ref changed))
			{
				r.Creator_Id = CreatorId.m_sValue;
			}

			if (FieldPublicEqual(r.Email_Address, EmailAddress.m_sValue, ref changed))
			{
				r.Email_Address = EmailAddress.m_sValue;
			}
			// The hash is assigned with no comparison, so it is written even when nothing else
			// changed.
			r.HashValue = HashValue;
			
			return true;
		}

	} // end of class EmailDocumentHash

	[Serializable]
	class EmailDocumentHashList : System.Collections.CollectionBase , IDisposable
	{
		public EmailDocumentHashList()
		{

		}

		private void Cleanup()
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				Cleanup();
			}
		}

		public int Add(EmailDocumentHash obj)
		{
			return List.Add(obj);
		}

		public void RemoveAt(int index)
		{
			// An index below 0 or at or past Count throws OverflowException instead of the list's
			// own exception.
			if (index > Count - 1 || index < 0)
			{
				throw new System.OverflowException(ar.coe(22930));
			}
			else
			{
				List.RemoveAt(index);
			}
		}

		public void Insert(int index,EmailDocumentHash obj)
		{
			List.Insert(index, obj);
		}

		public void Replace(int index,EmailDocumentHash obj)
		{
			List[index] = obj;
		}

		/// <summary>
		/// Linear search comparing each object's key string with CompareTo; the first exact match
		/// is returned and a miss throws MxFindObjectException, never null.
		/// </summary>
		public EmailDocumentHash this[string sKey]
		{
			get
			{
				for (int index = 0; index < List.Count; index++)
				{
					EmailDocumentHash obj = List[index] as EmailDocumentHash;
					if (0 == obj.m_key.ToString().CompareTo(sKey))
					{
						return obj;
					}
				}
				throw new MxFindObjectException(sKey);
			}
        }

		public EmailDocumentHash this[int index]
		{
			get { return List[index] as EmailDocumentHash; }
			set { List[index] = value; }
		}

		/// <summary>
		/// Same search as the string indexer, as a method.
		/// </summary>
		public EmailDocumentHash FindByKey(string sKey)
		{
			for (int index = 0; index < List.Count; index++)
			{
				EmailDocumentHash obj = List[index] as EmailDocumentHash;
				if (0 == obj.m_key.ToString().CompareTo(sKey))
				{
					return obj;
				}
			}
			throw new MxFindObjectException(sKey);
		}
	} // end of class EmailDocumentHashList

	/* EmailDocumentHashAccess */
	public class EmailDocumentHashAccess : MxAbAccess
	{
		private const int SELECT_ALL = 0;
		private const int SELECT_SINGLE = 1;
		private const int RESERVED_RECORD_TYPE = 0;
		private const int EXTERNAL_RECORD_TYPE = 4;
		private const int CONTACT_ENTITY_TYPE = 1;

		/// <summary>
		/// A single COM record shared by every method, so each one starts with Clear or sets its
		/// filter fields before selecting.
		/// </summary>
		private IEmailDocumentHash m_rEmailDocumentHash;

		internal EmailDocumentHashAccess(IMaHost h, string szUserName) : base()
		{
			bool bOk = false;
			try
			{
				this.InitAbFields(ref h, szUserName);
				// If creating the COM record fails, the finally block disposes what InitAbFields
				// set up.
				m_rEmailDocumentHash = h.CreateObject("EmailDocumentHash", szUserName) as IEmailDocumentHash;
				bOk = true;
			}
			finally
			{
				if (!bOk)
				{
					Dispose(true);
				}
			}
		}

		private void ReleaseAccessObject()
		{
			MxAccess.ReleaseComObject(m_rEmailDocumentHash);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					// The COM record is released first; the finally block lets the base disposal
					// run even when the release throws.
					ReleaseAccessObject();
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


		/// <summary>
		/// Returns null when no row has the record id carried by keyStr. COM failures are rethrown
		/// as MxMaAccessComException, as in the other methods.
		/// </summary>
		internal EmailDocumentHash GetEmailDocumentHash(string keyStr)
		{
			EmailDocumentHash obj = null;
			try
			{
				this.m_rEmailDocumentHash.Clear();
				EmailDocumentHash.PopulateEA(ref this.m_rEmailDocumentHash, keyStr);
				if (this.m_rEmailDocumentHash.Select(SELECT_SINGLE))
				{
					// The reserved type passed here is overwritten by Set with the type stored in
					// the row.
					obj = EmailDocumentHash.Create(RESERVED_RECORD_TYPE);
					if (obj != null)
					{
						obj.Set(this.m_rEmailDocumentHash);											
					}
				}
				return obj;
			}
			catch (COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
		}

		internal void Insert(EmailDocumentHash rEmailDocumentHash)
		{
			try
			{
				BridaTix.IEmailDocumentHash r = this.m_rEmailDocumentHash;
				r.Clear();
				bool changed = false;
				// Writes only the relation fields and the hash, because bRelationOnly is true.
				if (rEmailDocumentHash.Get(this.m_rEmailDocumentHash, true, ref changed))
				{
					if (!m_rEmailDocumentHash.Insert())
					{
						throw new MxMaAccessInsertException(m_rEmailDocumentHash.GetLastEventDesc());
					}
					// Reading the inserted row back gives the object its record id and key.
					if(rEmailDocumentHash.Set(this.m_rEmailDocumentHash))
					{
						return;
					}
					throw new MxMaAccessReadException("EmailDocumentHash");
				}
				throw new MxSaveObjectPropsException();
			}
			catch (COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
		}

		internal void Delete(EmailDocumentHash rEmailDocumentHash)
		{
			try
			{
				this.m_rEmailDocumentHash.Clear();
				// The object's key string supplies the record id to select on; a row is deleted
				// only when that select finds it.
				EmailDocumentHash.PopulateEA(ref m_rEmailDocumentHash, rEmailDocumentHash.m_key.ToString());

				if (this.m_rEmailDocumentHash.Select(SELECT_SINGLE))
				{
					m_rEmailDocumentHash.Delete();
				}
			}
			catch (COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
		}

		/// <summary>
		/// Returns every row with the given record type and hash value; an empty list when the
		/// select finds nothing.
		/// </summary>
		internal EmailDocumentHashList GetEmailDocumentHashList(EmailDocumnetHashType hashType, byte[] hashValue)
		{
			EmailDocumentHashList list = new EmailDocumentHashList();
			try
			{
				this.m_rEmailDocumentHash.Clear();
				this.m_rEmailDocumentHash.Record_Type = (int) hashType;
				this.m_rEmailDocumentHash.HashValue = hashValue;

				if (this.m_rEmailDocumentHash.Select(SELECT_ALL))
				{
					// do/while because Select leaves the cursor on the first row, which is copied
					// before GetNext moves on.
					do
					{
						EmailDocumentHash obj = EmailDocumentHash.Create(RESERVED_RECORD_TYPE);
						if (obj != null)
						{
							obj.Set(this.m_rEmailDocumentHash);
							list.Add(obj);
						}
					}
					while (this.m_rEmailDocumentHash.GetNext());
					// EndSelect runs only after a successful Select.
					this.m_rEmailDocumentHash.EndSelect();
				}
			}
			catch (COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
			return list;
		}

		/// <summary>
		/// Reads the contacts tracked by the given creator, one row per contact.
		/// </summary>
		/// <param name="CreatorId"></param>
		/// <returns></returns>
		public System.Data.DataTable ReadTrackerList(string CreatorId)
		{
			// One row per distinct contact; the record id column is the primary key and the entry
			// key column carries the contact key.
			System.Data.DataTable users = new System.Data.DataTable();
			users.Columns.Add(MaRecord.PROP_RECORD_ID, typeof(string));
			users.Columns.Add(AbEntry.PROP_ENTRY_KEY, typeof(string));
			users.Columns.Add(AbEntry.PROP_SEARCH_NAME, typeof(string));
			users.Columns.Add(AbEntry.PROP_COMPANY, typeof(string));
			users.Columns.Add(AbEntry.PROP_FIRST_NAME, typeof(string));
			users.Columns.Add(AbEntry.PROP_LAST_NAME, typeof(string));
            users.Columns.Add(AbEntry.PROP_EMAIL, typeof(string));
            System.Data.DataColumn[] PrimaryKeyColumns = new System.Data.DataColumn[1];
			PrimaryKeyColumns[0] = users.Columns[MaRecord.PROP_RECORD_ID];
			users.PrimaryKey = PrimaryKeyColumns;

			m_rEmailDocumentHash.Clear();
			// Filters on external-address hashes written by the given creator.
			m_rEmailDocumentHash.Record_Type = EXTERNAL_RECORD_TYPE;
			m_rEmailDocumentHash.Creator_Id = CreatorId;
			try
			{
				if (m_rEmailDocumentHash.Select(SELECT_ALL))
				{
					// One account object is created for the whole loop and released at the end.
					IAccount pAccount = m_pMaHost.CreateObject(ar.coe(52448), m_sLoginString) as IAccount;
					do
					{
						string keyStr = null;
						string client_id = "";
						int contact_num = 0;
						DataRow newRow;

						//Get the contact record pointed to by this hash
						int dmid = m_rEmailDocumentHash.Ref_Data_Machine_Id;
						int seqnum = m_rEmailDocumentHash.Ref_Sequence_Number;

						// The hash row points at an account through data machine id and sequence
						// number, applied as a sub-filter on the account.
						pAccount.SubFilterStart(true,false);
						pAccount.Data_Machine_Id = dmid;
						pAccount.Sequence_Number = seqnum;
						pAccount.SubFilterEnd();

						// When no account matches, client_id stays "" and contact_num stays 0, and
						// the key is built from those defaults.
						if (pAccount.Select(SELECT_ALL))
						{
							client_id = pAccount.Client_Id;
							contact_num = pAccount.Contact_Number;
							pAccount.EndSelect();
						}

						keyStr = AbEntry.ToAbEntryKey(client_id, contact_num);

						//make sure that this is not the same client contact repeated
						// Rows.Find searches the primary key, which is the record id column, so
						// the contact key is looked for in the entry key column instead.
						if (users.Select(AbEntry.PROP_ENTRY_KEY + " = '" + keyStr + "'").Length == 0)
						{
							newRow = users.NewRow();
							newRow[MaRecord.PROP_RECORD_ID] = m_rEmailDocumentHash.Record_Id;
							newRow[AbEntry.PROP_ENTRY_KEY] = keyStr;
							newRow[AbEntry.PROP_COMPANY] = pAccount.Company_Name;
							newRow[AbEntry.PROP_FIRST_NAME] = pAccount.First_Name;
							newRow[AbEntry.PROP_LAST_NAME] = pAccount.Name;
							// Organization records get no search name, so that cell stays empty;
							// other records get a full name made from first name, initial and last
							// name.
							if (0 != pAccount.Record_Type.CompareTo(AbEntry.RECORD_TYPE_ORGANIZATION))
							{
								newRow[AbEntry.PROP_SEARCH_NAME] = AbEntry.ConstructFullName(pAccount.First_Name, pAccount.Initial, pAccount.Name, false);
							}
							// The email address comes from the hash row, not from the account.
							newRow[AbEntry.PROP_EMAIL] = m_rEmailDocumentHash.Email_Address;
							users.Rows.Add(newRow);
						}
						// Clearing the account drops this row's filter so the next hash row starts
						// with a fresh lookup.
						pAccount.Clear();
					}
					while (m_rEmailDocumentHash.GetNext());
					m_rEmailDocumentHash.EndSelect();
					pAccount.Clear();
					MxAccess.ReleaseComObject(pAccount);

				} //if EmailDocumentHash.Select

			} // end of try
			catch (COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
			return users;
		}

        /// <summary>
        /// Hands the body hash, the subject hash and the address list, all as hex text, to
        /// SelectTrackerList and gathers entry keys for the rows it returns.
        /// </summary>
        public System.Collections.ArrayList ReadTrackerList(byte[] BodyHash, byte[] SubjectHash, List<byte[]> AddressHashList)
        {
            System.Collections.ArrayList hashedClientKeys = new System.Collections.ArrayList();
                        
            string  sqlBodyHash = HexStringHash(BodyHash);
            string sqlSubjectHash = HexStringHash(SubjectHash);

            // For two addresses whose hashes are {0x0A, 0xFF} and {0x01}, the result is "0x0AFF,
            // 0x01"; an empty list leaves "".
            string combinedAddrHash = ""; // will hold all the e-mail addresses in the form: "0xAAA, 0xBBB, 0xCCC"
            foreach (byte[] emailAddrHash in AddressHashList)
            {
                if (combinedAddrHash != "")
                    combinedAddrHash += ", ";
                combinedAddrHash += HexStringHash(emailAddrHash);
            }

            try
            {
                if (this.m_rEmailDocumentHash.SelectTrackerList(sqlBodyHash, sqlSubjectHash, combinedAddrHash))
                {
                    string keyStr;

                    while (this.m_rEmailDocumentHash.GetNext())
                    {
                        keyStr = null;

                        // Only rows whose entity type is 1 give a key; other rows are skipped.
                        if (this.m_rEmailDocumentHash.Entity_Type == CONTACT_ENTITY_TYPE)
                        {
                            keyStr = AbEntry.ToAbEntryKey(this.m_rEmailDocumentHash.Client_Id, this.m_rEmailDocumentHash.Contact_Number);
                        }

                        if (keyStr != null)
                        {
                            hashedClientKeys.Add(keyStr);
                        }
                    }
                    this.m_rEmailDocumentHash.EndSelect();
                }
            }
            catch (COMException ex)
            {
                throw new MxMaAccessComException(ex.ToString());
            }

            return hashedClientKeys;
        }

        /// <summary>
        /// Each hash is looked up on its own among external-address records; the keys are added in
        /// the order found, and the same contact can appear more than once.
        /// </summary>
        public System.Collections.ArrayList ReadTrackerList(List<byte[]> EmailUserIdHashList)
        {
            string keyStr;

            // One account object serves every hash and every row and is released after the loop.
            IAccount pAccount = m_pMaHost.CreateObject(ar.coe(52448), m_sLoginString) as IAccount;
            System.Collections.ArrayList hashedClientKeys = new System.Collections.ArrayList();

            foreach (byte[] emailAddrHash in EmailUserIdHashList)
            {
                try
                {
                    this.m_rEmailDocumentHash.Clear();
                    this.m_rEmailDocumentHash.Record_Type = EXTERNAL_RECORD_TYPE;
                    this.m_rEmailDocumentHash.HashValue = emailAddrHash;
                    if (this.m_rEmailDocumentHash.Select(SELECT_ALL))
                    {
                        do
                        {
                            keyStr = null;

                            string client_id = "";
                            int contact_num = 0;

                            //Get the contact record pointed to by this hash
                            int dmid = m_rEmailDocumentHash.Ref_Data_Machine_Id;
                            int seqnum = m_rEmailDocumentHash.Ref_Sequence_Number;

                            // Resolves the contact that the hash row refers to through the
                            // account's data machine id and sequence number.
                            pAccount.SubFilterStart(true, false);
                            pAccount.Data_Machine_Id = dmid;
                            pAccount.Sequence_Number = seqnum;
                            pAccount.SubFilterEnd();

                            if (pAccount.Select(SELECT_ALL))
                            {
                                client_id = pAccount.Client_Id;
                                contact_num = pAccount.Contact_Number;
                                pAccount.EndSelect();
                            }
                            // Clears the account filter before the next row, whether or not the
                            // lookup found a match.
                            pAccount.Clear();

                            keyStr = AbEntry.ToAbEntryKey(client_id, contact_num);

                            if (keyStr != null)
                            {
                                hashedClientKeys.Add(keyStr);
                            }

                        } while (m_rEmailDocumentHash.GetNext() == true);
                        this.m_rEmailDocumentHash.EndSelect();
                    }
                }
                catch (COMException ex)
                {
                    throw new MxMaAccessComException(ex.ToString());
                }
            }
            MxAccess.ReleaseComObject(pAccount);
            return hashedClientKeys;
        }

		/// <summary>
		/// Builds the same hex strings as ReadTrackerList, then selects the record whose hash
		/// equals the subject hash before asking the COM record to stop tracking.
		/// </summary>
		public System.Collections.ArrayList StopEmailTracking(byte[] SubjectHash, List<byte[]> AddressHashList)
		{
			System.Collections.ArrayList hashedClientKeys = new System.Collections.ArrayList();

			string sqlSubjectHash = HexStringHash(SubjectHash);

			string combinedAddrHash = ""; // will hold all the e-mail addresses in the form: "0xAAA, 0xBBB, 0xCCC"
			foreach (byte[] emailAddrHash in AddressHashList)
			{
				if (combinedAddrHash != "")
					combinedAddrHash += ", ";
				combinedAddrHash += HexStringHash(emailAddrHash);
			}

			try
			{
				this.m_rEmailDocumentHash.Clear();
				this.m_rEmailDocumentHash.HashValue = SubjectHash;
				
				if (this.m_rEmailDocumentHash.Select(SELECT_SINGLE))
				{
					// A false result throws MxMaAccessDeleteException with the record's last event
					// description.
					if (this.m_rEmailDocumentHash.StopEmailTracking(sqlSubjectHash, combinedAddrHash) == false)
						throw new MxMaAccessDeleteException(this.m_rEmailDocumentHash.GetLastEventDesc());
				}
			}
			catch (COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
			return hashedClientKeys;
		}

		/// <summary>
		/// Deletes the row with this record id; the return value is whatever Delete reported, and a
		/// COM failure is rethrown as MxMaAccessComException.
		/// </summary>
		public bool StopEmailTrackingByEmail(int RecordID)
		{
			bool result = false;
			m_rEmailDocumentHash.Clear();
			m_rEmailDocumentHash.Record_Id = RecordID;
			try
			{
				if (m_rEmailDocumentHash.Delete() == true)
				{
					result = true;
				}
			}
			catch (COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
			return result;
		}

		/// <summary>
		/// Writes "0x" and then two uppercase hex digits for each byte, so {0x1F, 0xA0} becomes
		/// "0x1FA0" and an empty array gives "0x". A null array throws at Length.
		/// </summary>
		private string HexStringHash(byte[] hashValue)
		{
			int i;
			
			// The capacity is two characters per byte plus two for the prefix, so the builder
			// never grows.
			System.Text.StringBuilder sb = new StringBuilder((hashValue.Length * 2) + 2);
			sb.Append("0x");
			
			for (i = 0; i < hashValue.Length; i++)
			{
				sb.AppendFormat("{0:X2}", hashValue[i]);
			}

			return sb.ToString();
		}
	}
}
