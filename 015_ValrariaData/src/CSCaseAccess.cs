using System;
using System.Collections;
using System.Runtime.InteropServices;
using BridaTix;

namespace Valraria.Data
{
	/// <summary>
	/// Customer-service cases. One ICSCase COM cursor (m_pCase) is reused by every method, so each
	/// operation clears it first and calls must not interleave on one instance.
	/// </summary>
	public class CSCaseAccess : MxAbAccess
	{
		internal ICSCase m_pCase;

		// Set by CSCase.EmailNotificationLogHelper: bit 4 marks a change of the assignee.
		internal int m_ReadKind;

		// The availability of each case status for assigning, escalating and resolving: one
		// configuration row per status code (SubKeyCode), its flags in IntegerValue.
		internal const string STATUS_AVAILABILITY_KEY_CODE = "CSCASE / STATUS AVAILABILITY";
		internal const int STATUS_FOR_ASSIGN = 1;
		internal const int STATUS_FOR_ESCALATE = 2;
		internal const int STATUS_FOR_RESOLVE = 4;

		/// <summary>
		/// If initialisation throws, the base class is disposed before the exception leaves the
		/// constructor, so a half-built instance does not keep COM resources.
		/// </summary>
		public CSCaseAccess(IMaHost pMaHost, string sLoginString)
		{
			bool flag = false;
			try
			{
				this.InitAbFields(ref pMaHost, sLoginString);
				this.m_pCase = pMaHost.CreateObject("CSCase", sLoginString) as ICSCase;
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

		/// <summary>
		/// Reads the cases that match the search string; an empty or null string reads all cases.
		/// </summary>
		public CSCaseList ReadList(string sSearchString, int iMaxRecords)
		{
			CSCaseList list = new CSCaseList();
			try
			{
				OptionList resolveStatuses = ReadStatusOptionListForResolve();
				m_pCase.Clear();
				if (sSearchString != null && sSearchString.Length > 0)
				{
					new CSCaseSearchString(m_pMaHost, m_sLoginString, sSearchString).SetFilters(ref m_pCase);
				}
				if (m_pCase.Select(iMaxRecords))
				{
					do
					{
						CSCase item = new CSCase();
						if (item.Reset(m_pCase, resolveStatuses))
						{
							list.Add(item);
						}
					}
					while (m_pCase.GetNext());
					m_pCase.EndSelect();
				}
			}
			catch (COMException exception)
			{
				throw new MxMaAccessComException(exception.ToString());
			}
			return list;
		}

		public CSCaseList ReadList(string sSearchString)
		{
			return ReadList(sSearchString, 0);
		}

		/// <summary>Writes a new case and reads its stored values (id, dates) back into it.</summary>
		public void Insert(CSCase pCase)
		{
			try
			{
				m_pCase.Clear();
				bool bModified = false;
				if (!pCase.UpdateICSCase(m_pCase, true, ref bModified, this))
				{
					throw new MxSaveObjectPropsException();
				}
				if (!m_pCase.Insert())
				{
					throw new MxMaAccessInsertException(m_pCase.GetLastEventDesc());
				}
				pCase.Reset(m_pCase, ReadStatusOptionListForResolve());
			}
			catch (COMException exception)
			{
				throw new MxMaAccessComException(exception.ToString());
			}
		}

		/// <summary>
		/// Writes a changed case back and logs its changes. If nothing changed, it returns without
		/// writing.
		/// </summary>
		public void Update(CSCase pCase)
		{
			try
			{
				m_pCase.Clear();
				CSCase.SetKeyToICSCase(ref m_pCase, pCase.m_key.ToString());
				if (!m_pCase.Select(1))
				{
					throw new MxFindObjectException();
				}
				bool bModified = false;
				if (!pCase.UpdateICSCase(m_pCase, false, ref bModified, this))
				{
					throw new MxSaveObjectPropsException();
				}
				if (bModified)
				{
					if (!m_pCase.Update())
					{
						throw new MxMaAccessUpdateException(m_pCase.GetLastEventDesc());
					}
					pCase.Reset(m_pCase, ReadStatusOptionListForResolve());
				}
				m_pCase.EndSelect();
			}
			catch (COMException exception)
			{
				throw new MxMaAccessComException(exception.ToString());
			}
		}

		/// <summary>Deletes by key string. The key must be a case key, and the case must exist.</summary>
		public void Delete(string sKey)
		{
			try
			{
				bool flag;
				using (MxKey key = new MxKey(sKey))
				{
					flag = key.IsForObject(CSCase.KeyName);
				}
				if (!flag)
				{
					throw new MxKeyTypeException(sKey);
				}
				m_pCase.Clear();
				CSCase.SetKeyToICSCase(ref m_pCase, sKey);
				if (!m_pCase.Select(1))
				{
					throw new MxFindObjectException();
				}
				if (!m_pCase.Delete())
				{
					throw new MxMaAccessDeleteException();
				}
			}
			catch (COMException exception)
			{
				throw new MxMaAccessComException(exception.ToString());
			}
		}

		/// <summary>The solution note of a stored case.</summary>
		public string GetSolutionNote(CSCase pCase)
		{
			string solutionNote = "";
			try
			{
				m_pCase.Clear();
				CSCase.SetKeyToICSCase(ref m_pCase, pCase.m_key.ToString());
				if (!m_pCase.Select(1))
				{
					throw new MxFindObjectException();
				}
				object note;
				m_pCase.GetSolutionNote(out note);
				solutionNote = Convert.ToString(note);
				m_pCase.EndSelect();
			}
			catch (COMException exception)
			{
				throw new MxMaAccessComException(exception.ToString());
			}
			return solutionNote;
		}

		/// <summary>Replaces the solution note of a stored case.</summary>
		public void SetSolutionNote(CSCase pCase, string sSolutionNote)
		{
			try
			{
				m_pCase.Clear();
				CSCase.SetKeyToICSCase(ref m_pCase, pCase.m_key.ToString());
				if (!m_pCase.Select(1))
				{
					throw new MxFindObjectException();
				}
				m_pCase.SetSolutionNote(sSolutionNote);
				m_pCase.EndSelect();
			}
			catch (COMException exception)
			{
				throw new MxMaAccessComException(exception.ToString());
			}
		}

		/// <summary>
		/// The key of the case with the given data-machine id and sequence number, or an empty
		/// string when there is none.
		/// </summary>
		public string ReadCSCaseKeyFromIds(long dataMachineId, long sequenceNumber)
		{
			string key = "";
			try
			{
				m_pCase.Clear();
				m_pCase.Data_Machine_Id = unchecked((int)Convert.ToUInt32(dataMachineId));
				m_pCase.Sequence_Number = unchecked((int)Convert.ToUInt32(sequenceNumber));
				if (m_pCase.Select(1))
				{
					using (MxKey caseKey = new MxKey())
					{
						caseKey.ObjectName = CSCase.KeyName;
						caseKey.Value = m_pCase.Case_Id + StringRes.GetString("FIELD_VALUE_SEPARATER") + StringRes.GetString("FIELD_VALUE_BLANK");
						key = caseKey.ToString();
					}
					m_pCase.EndSelect();
				}
			}
			catch (OverflowException)
			{
				key = "";
			}
			catch (COMException exception)
			{
				throw new MxMaAccessComException(exception.ToString());
			}
			return key;
		}

		public OptionList ReadStatusOptionListForAssign()
		{
			return ReadStatusOptionList(STATUS_FOR_ASSIGN);
		}

		public OptionList ReadStatusOptionListForEscalate()
		{
			return ReadStatusOptionList(STATUS_FOR_ESCALATE);
		}

		/// <summary>The statuses that count as resolved (their cases stop ageing).</summary>
		public OptionList ReadStatusOptionListForResolve()
		{
			return ReadStatusOptionList(STATUS_FOR_RESOLVE);
		}

		/// <summary>
		/// Stores for which steps a status of the case status list may be chosen. The status is
		/// given as its setup table item.
		/// </summary>
		public void SaveStatusAvbailability(UdfSetupTableItem pStatusItem, bool bForAssign, bool bForEscalate, bool bForResolve)
		{
			string sStatusCode;
			using (OptionAccess optionAccess = new OptionAccess(m_pMaHost, m_sLoginString))
			{
				sStatusCode = Convert.ToString(optionAccess.UdfSetupTableItemKeyToInt(pStatusItem.Key));
			}
			using (ConfigSettingAccess configAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString))
			{
				foreach (ConfigSetting oConfigSetting in configAccess.ReadList(MxSearchString.MakeAND(
					MxSearchString.MakeEQ(ConfigSetting.KEY_CODE, STATUS_AVAILABILITY_KEY_CODE),
					MxSearchString.MakeEQ("SubKeyCode", sStatusCode)), 0))
				{
					configAccess.Delete(oConfigSetting.m_key.ToString());
				}
				ConfigSetting pSetting = new ConfigSetting();
				pSetting.ApplicationCode.Value = "";
				pSetting.TaskCode.Value = "";
				pSetting.KeyCode.Value = STATUS_AVAILABILITY_KEY_CODE;
				pSetting.SubKeyCode.Value = sStatusCode;
				pSetting.KeyName.Value = "";
				pSetting.KeyDescription.Value = "";
				pSetting.Flag.m_iValue = 0;
				pSetting.IntegerValue.m_iValue = (bForAssign ? STATUS_FOR_ASSIGN : 0) | (bForEscalate ? STATUS_FOR_ESCALATE : 0) | (bForResolve ? STATUS_FOR_RESOLVE : 0);
				pSetting.StringValue.Value = "";
				configAccess.Insert(pSetting);
			}
		}

		/// <summary>The options of the case status list whose stored availability has the flag.</summary>
		internal OptionList ReadStatusOptionList(int iFlag)
		{
			Hashtable availability = new Hashtable();
			using (ConfigSettingAccess configAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString))
			{
				foreach (ConfigSetting oConfigSetting in configAccess.ReadList(MxSearchString.MakeEQ(ConfigSetting.KEY_CODE, STATUS_AVAILABILITY_KEY_CODE), 0))
				{
					availability[oConfigSetting.SubKeyCode.m_sValue] = oConfigSetting.IntegerValue.m_iValue;
				}
			}
			OptionList result = new OptionList();
			if (availability.Count == 0)
			{
				return result;
			}
			CSCase pCase = new CSCase();
			OptionList statuses;
			using (OptionAccess optionAccess = new OptionAccess(m_pMaHost, m_sLoginString))
			{
				statuses = optionAccess.ReadList(pCase.Status);
			}
			foreach (Option option in statuses)
			{
				object flags = availability[option.m_sFieldVal];
				if (flags != null && 0 != ((int)flags & iFlag))
				{
					result.Add(option);
				}
			}
			return result;
		}

		private void ReleaseCase()
		{
			if (m_pCase != null)
			{
				m_pCase.Clear();
				MxAccess.ReleaseComObject(m_pCase);
				m_pCase = null;
			}
		}

		/// <summary>
		/// Releases the shared COM cursor. The base class is still disposed even if releasing it
		/// throws.
		/// </summary>
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseCase();
				}
				finally
				{
					base.Dispose(true);
				}
				return;
			}
			base.Dispose(false);
		}
	}
}
