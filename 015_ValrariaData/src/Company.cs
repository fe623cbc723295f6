/*
 * Models a company entry in an address book on top of AbEntry, along with CompanyList, a typed
 * collection of such entries. Each constructor calls Reset, which creates the company fields once
 * and clears them on later calls, and can then copy values from a DefaultEntry. ReadFromAccount
 * and WriteToAccount move values between these fields and an IAccount, and BuildKey keeps the
 * entry's key in step with ClientId and ContactNumber. Mandatory-field masks live in a static
 * dictionary shared by all instances and keyed by address-book key; GetMandatoryFieldMask creates
 * masks and CheckMandatoryFields reads them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using BridaTix;

namespace Valraria.Data
{
	[Serializable]
	public class Company : AbEntry
	{
		public MxString CompanyName;

		public MxString Territory;

		public MxInteger TerritoryStatus;

		/// <summary>
		/// Shared by every Company instance. Both readers lock the dictionary object itself before
		/// touching it.
		/// </summary>
		internal static Dictionary<string, MandatoryFieldMask> m_MandatoryFieldsMaskDict = new Dictionary<string, MandatoryFieldMask>();

		internal Company(DefaultEntry a, [MarshalAs(UnmanagedType.U1)] bool b)
			: base(b)
		{
			// The flag becomes true only after every initialization step has finished. If Reset or
			// ApplyDefaultEntry throws, the finally block disposes the base part of the partly
			// built object before the exception propagates.
			bool flag = false;
			try
			{
				Reset();
				ApplyDefaultEntry(a);
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		internal Company([MarshalAs(UnmanagedType.U1)] bool a)
			: base(a)
		{
			bool flag = false;
			try
			{
				Reset();
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		public Company(DefaultEntry pDefaultEntry)
		{
			bool flag = false;
			try
			{
				Reset();
				ApplyDefaultEntry(pDefaultEntry);
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		public Company()
		{
			bool flag = false;
			try
			{
				Reset();
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		private void ReleaseResources()
		{
		}

		/// <summary>
		/// The first call creates each field, sets its physical name and appends it to FieldList.
		/// Later calls only clear the value. As a result, FieldList holds each field once and
		/// references already handed out stay valid.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			MxString companyName = CompanyName;
			if (companyName == null)
			{
				string companyNameLabel;
				if (populateFieldLabels)
				{
					companyNameLabel = ar.coe(30730);
				}
				else
				{
					companyNameLabel = "";
				}
				companyName = new MxString(ar.coe(31529), companyNameLabel, 0, 79, true);
				CompanyName = companyName;
				companyName.m_PhysicalName = ar.coe(31036);
				FieldList.Add(CompanyName);
			}
			else
			{
				companyName.m_sValue = "";
			}
			MxString fullName = FullName;
			if (fullName == null)
			{
				string fullNameLabel;
				if (populateFieldLabels)
				{
					fullNameLabel = ar.coe(30754);
				}
				else
				{
					fullNameLabel = "";
				}
				fullName = new MxString(ar.coe(31611), fullNameLabel, 0, 60, false);
				FullName = fullName;
				fullName.m_PhysicalName = ar.coe(31351);
				FieldList.Add(FullName);
			}
			else
			{
				fullName.m_sValue = "";
			}
			MxString territory = Territory;
			if (territory == null)
			{
				string territoryLabel;
				if (populateFieldLabels)
				{
					territoryLabel = ar.coe(30775);
				}
				else
				{
					territoryLabel = "";
				}
				MxString territoryField = new MxString(ar.coe(30946), territoryLabel, 0, 500, true);
				Territory = territoryField;
				territoryField.m_PhysicalName = ar.coe(30956);
				FieldList.Add(Territory);
			}
			else
			{
				territory.m_sValue = "";
			}
			MxInteger territoryStatus = TerritoryStatus;
			if (territoryStatus == null)
			{
				string territoryStatusLabel;
				if (populateFieldLabels)
				{
					territoryStatusLabel = ar.coe(32717);
				}
				else
				{
					territoryStatusLabel = "";
				}
				MxInteger territoryStatusField = new MxInteger(ar.coe(30888), territoryStatusLabel, 0, 201, true);
				TerritoryStatus = territoryStatusField;
				territoryStatusField.m_PhysicalName = ar.coe(30904);
				FieldList.Add(TerritoryStatus);
			}
			else
			{
				territoryStatus.m_iValue = 0;
			}
			// CompanyName is made mandatory on every reset, whatever the mask says.
			// CheckMandatoryFields can only add mandatory flags on top of this and never clears
			// one.
			CompanyName.m_bMandatory = true;
			Department.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_AB_DEPARTMENT);
			Division.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_AB_DIVISION);
			CompanyName.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_AB_COMPANYNAME);
			Territory.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_TERRITORY);
			TerritoryStatus.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_TERRITORYSTATUS);
			// Runs last so the key reflects the values as they stand after the reset.
			BuildKey();
		}

		/// <summary>
		/// The mask is split on commas and colons and read as number/flag pairs. For
		/// "9:1,12:0,13:2", 9 with '1' marks CompanyName, 12 with '0' is skipped, and 13 with '2'
		/// marks City. With no key or no stored mask, the mask is "", which splits into a single
		/// empty token, so the loop exits before reading a flag. A trailing unpaired token is
		/// likewise ignored.
		/// </summary>
		public override void CheckMandatoryFields()
		{
			char[] separators = new char[2] { ',', ':' };
			string mandatoryFieldsMask;
			if (m_AddrBookKey != null && m_AddrBookKey.Length > 0)
			{
				// The lock covers only the lookup. The mask string is copied out, so parsing
				// happens without holding the lock.
				Monitor.Enter(m_MandatoryFieldsMaskDict);
				if (m_MandatoryFieldsMaskDict.ContainsKey(m_AddrBookKey))
				{
					mandatoryFieldsMask = m_MandatoryFieldsMaskDict[m_AddrBookKey].Mask;
				}
				else
				{
					mandatoryFieldsMask = "";
				}
				Monitor.Exit(m_MandatoryFieldsMaskDict);
			}
			else
			{
				mandatoryFieldsMask = "";
			}
			IEnumerator enumerator = mandatoryFieldsMask.Split(separators).GetEnumerator();
			if (!enumerator.MoveNext())
			{
				return;
			}
			while (true)
			{
				string fieldNumberText = enumerator.Current.ToString();
				if (!enumerator.MoveNext())
				{
					break;
				}
				char c = enumerator.Current.ToString()[0];
				if ('1' == c || '2' == c)
				{
					// Runs only for flags '1' and '2'. A non-numeric number token paired with such
					// a flag makes Convert.ToInt32 throw FormatException.
					int fieldNumber = Convert.ToInt32(fieldNumberText);
					// Field numbers start at 7, so 7 maps to Department and 43 maps to
					// IsMaxExchangeMandatory. Numbers 38 and 42 match a case but set nothing, and
					// numbers outside 7–43 match no case.
					switch (fieldNumber - 7)
					{
					case 0:
						Department.m_bMandatory = true;
						break;
					case 1:
						Division.m_bMandatory = true;
						break;
					case 2:
						CompanyName.m_bMandatory = true;
						break;
					case 3:
						CurrentAddress.AddressLine1.m_bMandatory = true;
						break;
					case 4:
						CurrentAddress.AddressLine2.m_bMandatory = true;
						break;
					case 5:
						CurrentAddress.City.m_bMandatory = true;
						break;
					case 6:
						CurrentAddress.StateProvince.m_bMandatory = true;
						break;
					case 7:
						CurrentAddress.ZipCode.m_bMandatory = true;
						break;
					case 8:
						CurrentAddress.Country.m_bMandatory = true;
						break;
					case 9:
						IsWebsiteMandatory = true;
						break;
					case 10:
						Phone1Description.m_bMandatory = true;
						break;
					case 11:
						Phone1.m_bMandatory = true;
						break;
					case 12:
						Phone1Extension.m_bMandatory = true;
						break;
					case 13:
						Phone2Description.m_bMandatory = true;
						break;
					case 14:
						Phone2.m_bMandatory = true;
						break;
					case 15:
						Phone2Extension.m_bMandatory = true;
						break;
					case 16:
						Phone3Description.m_bMandatory = true;
						break;
					case 17:
						Phone3.m_bMandatory = true;
						break;
					case 18:
						Phone3Extension.m_bMandatory = true;
						break;
					case 19:
						Phone4Description.m_bMandatory = true;
						break;
					case 20:
						Phone4.m_bMandatory = true;
						break;
					case 21:
						Phone4Extension.m_bMandatory = true;
						break;
					case 22:
						EmailAddress1Description.m_bMandatory = true;
						break;
					case 23:
						EmailAddress1.m_bMandatory = true;
						break;
					case 24:
						EmailAddress2Description.m_bMandatory = true;
						break;
					case 25:
						IsEmail2Mandatory = true;
						break;
					case 26:
						EmailAddress3Description.m_bMandatory = true;
						break;
					case 27:
						IsEmail3Mandatory = true;
						break;
					case 28:
						IsDoNotSolicitMandatory = true;
						break;
					case 29:
						IsCategoryMandatory = true;
						break;
					case 30:
						AccountManager.m_bMandatory = true;
						break;
					case 31:
						break;
					case 32:
						Owner.m_bMandatory = true;
						break;
					case 33:
						ClientId.m_bMandatory = true;
						break;
					case 34:
						IsPartnerFieldMandatory = true;
						break;
					case 35:
						break;
					case 36:
						IsMaxExchangeMandatory = true;
						break;
					}
				}
				if (enumerator.MoveNext())
				{
					continue;
				}
				break;
			}
		}

		/// <summary>
		/// Relies on Reset having created CompanyName and Territory, which every constructor
		/// ensures before calling this.
		/// </summary>
		public override void ApplyDefaultEntry(DefaultEntry pDefaultEntry)
		{
			base.ApplyDefaultEntry(pDefaultEntry);
			CompanyName.m_sValue = pDefaultEntry.CompanyName.m_sValue;
			Territory.m_sValue = pDefaultEntry.Territory.m_sValue;
			Territory.m_sValue = pDefaultEntry.Territory.m_sValue;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal override bool ReadFromAccount(IAccount a, [MarshalAs(UnmanagedType.U1)] bool b)
		{
			// The base read comes first. The account name, with null turned into "", then fills
			// both CompanyName and FullName. The territory id is converted to a key string, and
			// the key is rebuilt so it matches the values just read. The base result is returned
			// unchanged.
			bool result = base.ReadFromAccount(a, b);
			string name = a.Name;
			if (name == null)
			{
				name = "";
			}
			MxString companyName = CompanyName;
			FullName.m_sValue = (companyName.m_sValue = name);
			Territory.m_sValue = Valraria.Data.Territory.ConvertToTerritoryKey(a.Territory_Id);
			TerritoryStatus.m_iValue = a.Territory_Status;
			BuildKey();
			return result;
		}

		/// <summary>
		/// Writes back to the account. Each value is assigned only when FieldPublicEqual reports a
		/// difference, which also updates the changed flag d.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal override bool WriteToAccount(IAccount a, [MarshalAs(UnmanagedType.U1)] bool b, ref bool d, ref int i)
		{
			// Trimming happens before the emptiness check, so a whitespace-only name counts as
			// empty and leads to checkMandatory. The trimmed value is also stored back on the
			// entry.
			string trimmedName;
			if (CompanyName.m_sValue != null)
			{
				trimmedName = CompanyName.m_sValue.Trim();
			}
			else
			{
				trimmedName = "";
			}
			CompanyName.m_sValue = trimmedName;
			if (trimmedName.Length == 0)
			{
				CompanyName.checkMandatory();
			}
			// Base fields are written before this class's own fields. Record_Type and Name_Type
			// always receive fixed values, and the method returns true whatever the base write
			// did.
			base.WriteToAccount(a, b, ref d, ref i);
			if (FieldPublicEqual(a.Record_Type, ar.coe(17502), ref d))
			{
				a.Record_Type = ar.coe(17502);
			}
			if (FieldPublicEqual(a.Name_Type, ar.coe(23525), ref d))
			{
				a.Name_Type = ar.coe(23525);
			}
			if (FieldPublicEqual(a.Name, CompanyName.m_sValue, ref d))
			{
				a.Name = CompanyName.m_sValue;
			}
			// Converting the territory key back to an id is the inverse of the conversion in
			// ReadFromAccount.
			if (FieldPublicEqual(a.Territory_Id, Valraria.Data.Territory.ConvertToTerritoryId(Territory.m_sValue), ref d))
			{
				a.Territory_Id = Valraria.Data.Territory.ConvertToTerritoryId(Territory.m_sValue);
			}
			if (FieldPublicEqual(a.Territory_Status, TerritoryStatus.m_iValue, ref d))
			{
				a.Territory_Status = TerritoryStatus.m_iValue;
			}
			return true;
		}

		/// <summary>
		/// The key combines an object name with ClientId, a separator and ContactNumber.
		/// ReadCompany checks for the same object name, so keys built here pass its check.
		/// </summary>
		internal override void BuildKey()
		{
			m_key.ObjectName = ar.coe(17532);
			m_key.Value = ClientId.ToString() + ar.coe(17518) + ContactNumber.ToString();
		}

		internal override void SeekAccount(ref IAccount a)
		{
			ReadCompany(ref a, m_key.ToString());
		}

		/// <summary>
		/// Throws MxKeyTypeException when the key is not for the company object type. Otherwise the
		/// key is handed to AbEntry.ToAccountKey to position the account.
		/// </summary>
		internal static void ReadCompany(ref IAccount a, string b)
		{
			if (!new MxKey(b).IsForObject(ar.coe(17532)))
			{
				throw new MxKeyTypeException(b);
			}
			AbEntry.ToAccountKey(ref a, b);
		}

		/// <summary>
		/// Returns null for a null or empty key without touching the dictionary. Otherwise it
		/// creates an empty mask on first request and returns the stored instance, so
		/// CheckMandatoryFields sees changes made to it for the same key.
		/// </summary>
		internal static MandatoryFieldMask GetMandatoryFieldMask(string addrBookKey)
		{
			MandatoryFieldMask mandatoryFieldMask = null;
			if (!string.IsNullOrEmpty(addrBookKey))
			{
				Dictionary<string, MandatoryFieldMask> mandatoryFieldsMaskDict = m_MandatoryFieldsMaskDict;
				Monitor.Enter(mandatoryFieldsMaskDict);
				if (!m_MandatoryFieldsMaskDict.ContainsKey(addrBookKey))
				{
					m_MandatoryFieldsMaskDict.Add(addrBookKey, new MandatoryFieldMask());
				}
				mandatoryFieldMask = m_MandatoryFieldsMaskDict[addrBookKey];
				Monitor.Exit(m_MandatoryFieldsMaskDict);
			}
			return mandatoryFieldMask;
		}

		/// <summary>
		/// On the disposing path the base is disposed in a finally block, so it runs even if
		/// ReleaseResources throws.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseResources();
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
	/// <summary>
	/// Typed wrapper over CollectionBase. Entries can be reached by position or by key string.
	/// </summary>
	public class CompanyList : CollectionBase, IDisposable
	{
		public CompanyList()
		{
		}

		private void ReleaseResources()
		{
		}

		public int Add(Company pCompany)
		{
			return List.Add(pCompany);
		}

		/// <summary>
		/// The valid range is 0 to Count-1, so with Count 3, indexes 0, 1 and 2 succeed. An index
		/// of 3 or -1 throws OverflowException.
		/// </summary>
		public void Remove(int iIndex)
		{
			if (iIndex <= Count - 1 && iIndex >= 0)
			{
				List.RemoveAt(iIndex);
				return;
			}
			throw new OverflowException(ar.coe(22930));
		}

		public void Insert(int index, Company value)
		{
			List.Insert(index, value);
		}

		public void SetItem(int index, Company value)
		{
			List[index] = value;
		}

		/// <summary>
		/// Scans linearly and returns the first company whose key string compares equal with
		/// CompareTo. An empty list or no match throws MxFindObjectException.
		/// </summary>
		public Company GetItem(string sKey)
		{
			int index = 0;
			Company company;
			while (true)
			{
				if (index < List.Count)
				{
					company = List[index] as Company;
					if (0 == company.m_key.ToString().CompareTo(sKey))
					{
						break;
					}
					index++;
					continue;
				}
				throw new MxFindObjectException(sKey);
			}
			return company;
		}

		/// <summary>
		/// Performs the same scan as GetItem, with the same exception when nothing matches.
		/// </summary>
		public Company this[string sKey]
		{
			get
			{
				int index = 0;
				Company company;
				while (true)
				{
					if (index < List.Count)
					{
						company = List[index] as Company;
						if (0 == company.m_key.ToString().CompareTo(sKey))
						{
							break;
						}
						index++;
						continue;
					}
					throw new MxFindObjectException(sKey);
				}
				return company;
			}
		}

		public Company this[int index]
		{
			get
			{
				return List[index] as Company;
			}
			set
			{
				List[index] = value;
			}
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleaseResources();
			}
		}

		/// <summary>
		/// Runs the disposing path, then suppresses finalization for this instance.
		/// </summary>
		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
	}
}
