/*
 * Implements IDatabase by turning each insert, update and query for address-book entries, leads,
 * opportunities, cases, addresses and notes into a QuaneTec client operation. Every method builds
 * a fresh transformer from the schema it is given, wraps the entity or criteria in a save or read
 * operation, and executes it on the one client held since construction. Success means a result
 * code of SC_OK. Save methods return a bool and report failure text through the ref apiMessage;
 * query methods return null on failure. The apiMessage is written only on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaneTec.Client;
using QuaneTec.Client.Query;
using QuaneTec.Client.Object;
using QuaneTec.Client.TJson;

namespace Valraria.Import.CSVImport
{
	/// <summary>
	/// No state is kept between calls apart from the client, so each method stands alone and the
	/// calls need no set order.
	/// </summary>
	public class BuiltInDatabase : IDatabase
	{
		/// <summary>
		/// Assigned once in the constructor and used by every operation below.
		/// </summary>
		private QuaneTecClient m_client;

		public BuiltInDatabase(QuaneTecClient client)
		{
			m_client = client;
		}

		/// <summary>
		/// Returns true only for SC_OK. A non-OK result fills apiMessage through GetAPIMessage, and
		/// a thrown exception is caught and turned into its message plus stack trace, so the caller
		/// sees false instead of an exception.
		/// </summary>
		public bool Insert(AbEntry abEntry, AbEntrySchema abschema, Scope scope, ref string apiMessage)
		{
			bool bRet = false;
			try
			{
				AbEntrySaveOperation abEntryCreateOp = new AbEntrySaveOperation(new AbEntryTransformer(abschema), abEntry);
				// The flag follows the entry: one that already holds a key value is created with
				// CreateWithKey true, one without a key gets false.
				abEntryCreateOp.CreateWithKey = abEntry.Key.HasValue;
				QuaneTecClient.Result r = m_client.Execute(m_client.AbEntryCreate, abEntryCreateOp);
				bRet = (r.Code == StatusCode.SC_OK);
				if (!bRet)
				{
					apiMessage = GetAPIMessage(r);
				}
			}
			catch (Exception ex)
			{
				apiMessage = ex.Message;
				if (ex.StackTrace != null)
					apiMessage += "\n" + ex.StackTrace;
			}
			return (bRet);
		}

		/// <summary>
		/// Reports only the first server message, with its trace on a new line when present. If the
		/// result carries no messages the text is built from the code, for example "Error code X
		/// (No message available)", so a failed call never leaves apiMessage without a message.
		/// </summary>
		private string GetAPIMessage(QuaneTecClient.Result r)
		{
			string apiMessage = "";
			if (r.Msg.Count > 0)
			{
				apiMessage = r.Msg[0].Message;
				if (r.Msg[0].Trace != null)
					apiMessage += "\n" + r.Msg[0].Trace;
			}
			else
				apiMessage = "Error code " + r.Code.ToString() + " (No message available)";

			return apiMessage;
		}

		/// <summary>
		/// Follows the same pattern as the AbEntry Insert but runs AbEntryUpdate and does not set
		/// CreateWithKey.
		/// </summary>
		public bool Update(AbEntry abEntry, AbEntrySchema abschema, Scope scope, ref string apiMessage)
		{
			bool bRet = false;
			try
			{
				AbEntrySaveOperation abEntryUpdateOp = new AbEntrySaveOperation(new AbEntryTransformer(abschema), abEntry);
				QuaneTecClient.Result r = m_client.Execute(m_client.AbEntryUpdate, abEntryUpdateOp);
				bRet = (r.Code == StatusCode.SC_OK);
				if (!bRet)
				{
					apiMessage = GetAPIMessage(r);
				}
			}
			catch (Exception ex)
			{
				apiMessage = ex.Message;
				if (ex.StackTrace != null)
					apiMessage += "\n" + ex.StackTrace;
			}
			return (bRet);
		}

		/// <summary>
		/// Unlike the other saves this has no try/catch, so client exceptions reach the caller. On
		/// a non-OK result with no messages, apiMessage is left as it was.
		/// </summary>
		public bool Insert(Address entry, AddressSchema schema, Scope scope, ref string apiMessage)
		{
			QuaneTecClient.Result r;
			// Clears whatever key the caller's Address object holds, changing that object, and
			// leaves CreateWithKey unset.
			entry.Key.Clear();

			AddressSaveOperation addressSaveOp = new AddressSaveOperation(new AddressTransformer(schema), entry);
			r = m_client.Execute(m_client.AddressCreate, addressSaveOp);
			bool bRet = (r.Code == StatusCode.SC_OK);
			if (!bRet && r.Msg.Count > 0)
			{
				apiMessage = r.Msg[0].Message;
				if (r.Msg[0].Trace != null)
					apiMessage += "\n" + r.Msg[0].Trace;
			}
			return (bRet);
		}

		public bool Update(Address entry, AddressSchema schema, Scope scope, ref string apiMessage)
		{
			return (false);
		}

		/// <summary>
		/// Looks up the entry whose Key equals abEntryKey and returns its Address/Key value. It
		/// returns "" when the read fails or finds no row, and reports no error text in either
		/// case. When several rows match, only the first is used.
		/// </summary>
		public string ReadAddressKey(AbEntrySchema schema, AbEntryKey abEntryKey)
		{
			string addressKey = "";

			IEnumerable<AbEntry> abEntries = null;
			// Limits the read to the single property this method returns.
			Scope cols = new Scope { "Address/Key" };
			Clause criteria = new MxEntityKeyClause("Key", "$EQ", abEntryKey);
			AbEntryReadOperation abEntryReadOp = new AbEntryReadOperation(new AbEntryTransformer(schema), schema, cols, criteria);
			QuaneTecClient.Result r = m_client.Execute(m_client.AbEntryRead, abEntryReadOp);
			if (r.Code == StatusCode.SC_OK)
			{
				abEntries = abEntryReadOp.GetData();
				if (abEntries.Count() > 0)
				{
					// A null key value gives null rather than "".
					addressKey = abEntries.First().Property<AddressKey>("Address/Key").Value;
				}
			}

			return (addressKey);
		}

		/// <summary>
		/// Lead counterpart of the AbEntry lookup: it reads only Address/Key, returns "" on failure
		/// or no match, and can return null as described above.
		/// </summary>
		public string ReadAddressKey(LeadSchema schema, LeadKey leadKey)
		{
			string addressKey = "";

			IEnumerable<Lead> leads = null;
			Scope cols = new Scope { "Address/Key" };
			Clause criteria = new MxEntityKeyClause("Key", "$EQ", leadKey);
			LeadReadOperation leadReadOp = new LeadReadOperation(new LeadTransformer(schema), schema, cols, criteria);
			QuaneTecClient.Result r = m_client.Execute(m_client.LeadRead, leadReadOp);
			if (r.Code == StatusCode.SC_OK)
			{
				leads = leadReadOp.GetData();
				if (leads.Count() > 0)
				{
					addressKey = leads.First().Property<AddressKey>("Address/Key").Value;
				}
			}

			return (addressKey);
		}

		/// <summary>
		/// Sets an entry's address key without loading it first. A new AbEntry is built and given
		/// only the key and Address/Key, then sent as an update. Errors are reported the same way
		/// as in the other try/catch saves.
		/// </summary>
		public bool UpdateAddressKey(AbEntrySchema abschema, AbEntryKey entryKey, AddressKey addressKey, ref string apiMessage)
		{
			bool bRet = false;
			try
			{
				AbEntry abEntry = new AbEntry(abschema);

				abEntry.Key.Assign(entryKey.Value);
				abEntry.Property<AddressKey>("Address/Key").Assign(addressKey.Value);

				// Create an AbEntry save operation
				AbEntrySaveOperation abEntryUpdateOp = new AbEntrySaveOperation(new AbEntryTransformer(abschema), abEntry);

				QuaneTecClient.Result r = m_client.Execute(m_client.AbEntryUpdate, abEntryUpdateOp);
				bRet = (r.Code == StatusCode.SC_OK);
				if (!bRet)
				{
					apiMessage = GetAPIMessage(r);
				}
			}
			catch (Exception ex)
			{
				apiMessage = ex.Message;
				if (ex.StackTrace != null)
					apiMessage += "\n" + ex.StackTrace;
			}
			return (bRet);
		}

		/// <summary>
		/// Lead version of the address-key update: a new Lead carrying only its key and Address/Key
		/// is sent through LeadUpdate.
		/// </summary>
		public bool UpdateAddressKey(LeadSchema leadschema, LeadKey entryKey, AddressKey addressKey, ref string apiMessage)
		{
			bool bRet = false;
			try
			{
				Lead lead = new Lead(leadschema);

				lead.Key.Assign(entryKey.Value);
				lead.Property<AddressKey>("Address/Key").Assign(addressKey.Value);

				// Create an Lead save operation
				LeadSaveOperation leadUpdateOp = new LeadSaveOperation(new LeadTransformer(leadschema), lead);

				QuaneTecClient.Result r = m_client.Execute(m_client.LeadUpdate, leadUpdateOp);
				bRet = (r.Code == StatusCode.SC_OK);
				if (!bRet)
				{
					apiMessage = GetAPIMessage(r);
				}
			}
			catch (Exception ex)
			{
				apiMessage = ex.Message;
				if (ex.StackTrace != null)
					apiMessage += "\n" + ex.StackTrace;
			}
			return (bRet);
		}

		/// <summary>
		/// Same create pattern as the AbEntry Insert: CreateWithKey follows whether the opportunity
		/// already has a key, and exceptions are caught into apiMessage.
		/// </summary>
		public bool Insert(Opportunity entry, OpportunitySchema schema, Scope scope, ref string apiMessage)
		{
			bool bRet = false;
			try
			{
				OpportunitySaveOperation opportunityCreateOp = new OpportunitySaveOperation(new OpportunityTransformer(schema), entry);
				opportunityCreateOp.CreateWithKey = entry.Key.HasValue;
				QuaneTecClient.Result r = m_client.Execute(m_client.OpportunityCreate, opportunityCreateOp);
				bRet = (r.Code == StatusCode.SC_OK);
				if (!bRet)
				{
					apiMessage = GetAPIMessage(r);
				}
			}
			catch (Exception ex)
			{
				apiMessage = ex.Message;
				if (ex.StackTrace != null)
					apiMessage += "\n" + ex.StackTrace;
			}
			return (bRet);
		}

		/// <summary>
		/// Runs OpportunityUpdate without CreateWithKey, and reports errors like the other caught
		/// saves.
		/// </summary>
		public bool Update(Opportunity entry, OpportunitySchema schema, Scope scope, ref string apiMessage)
		{
			bool bRet = false;
			try
			{
				OpportunitySaveOperation OpportunityUpdateOp = new OpportunitySaveOperation(new OpportunityTransformer(schema), entry);
				QuaneTecClient.Result r = m_client.Execute(m_client.OpportunityUpdate, OpportunityUpdateOp);
				bRet = (r.Code == StatusCode.SC_OK);
				if (!bRet)
				{
					apiMessage = GetAPIMessage(r);
				}
			}
			catch (Exception ex)
			{
				apiMessage = ex.Message;
				if (ex.StackTrace != null)
					apiMessage += "\n" + ex.StackTrace;
			}
			return (bRet);
		}

		/// <summary>
		/// Case create: CreateWithKey is true only when the case arrives with a key value.
		/// </summary>
		public bool Insert(Case entry, CaseSchema schema, Scope scope, ref string apiMessage)
		{
			bool bRet = false;
			try
			{
				CaseSaveOperation caseCreateOp = new CaseSaveOperation(new CaseTransformer(schema), entry);
				caseCreateOp.CreateWithKey = entry.Key.HasValue;
				QuaneTecClient.Result r = m_client.Execute(m_client.CaseCreate, caseCreateOp);
				bRet = (r.Code == StatusCode.SC_OK);
				if (!bRet)
				{
					apiMessage = GetAPIMessage(r);
				}
			}
			catch (Exception ex)
			{
				apiMessage = ex.Message;
				if (ex.StackTrace != null)
					apiMessage += "\n" + ex.StackTrace;
			}
			return (bRet);
		}

		/// <summary>
		/// Case update with the same error reporting as the other try/catch saves.
		/// </summary>
		public bool Update(Case entry, CaseSchema schema, Scope scope, ref string apiMessage)
		{
			bool bRet = false;
			try
			{
				CaseSaveOperation CaseUpdateOp = new CaseSaveOperation(new CaseTransformer(schema), entry);
				QuaneTecClient.Result r = m_client.Execute(m_client.CaseUpdate, CaseUpdateOp);
				bRet = (r.Code == StatusCode.SC_OK);
				if (!bRet)
				{
					apiMessage = GetAPIMessage(r);
				}
			}
			catch (Exception ex)
			{
				apiMessage = ex.Message;
				if (ex.StackTrace != null)
					apiMessage += "\n" + ex.StackTrace;
			}
			return (bRet);
		}

		/// <summary>
		/// Has no try/catch and no CreateWithKey, so exceptions propagate. apiMessage is set only
		/// when a non-OK result carries at least one message.
		/// </summary>
		public bool Insert(Note entry, NoteSchema schema, Scope scope, ref string apiMessage)
		{
			bool bRet = false;
			NoteSaveOperation NoteCreateOp = new NoteSaveOperation(new NoteTransformer(schema), entry);
			QuaneTecClient.Result r = m_client.Execute(m_client.NoteCreate, NoteCreateOp);
			bRet = (r.Code == StatusCode.SC_OK);
			if (!bRet && r.Msg.Count > 0)
			{
				apiMessage = r.Msg[0].Message;
				if (r.Msg[0].Trace != null)
					apiMessage += "\n" + r.Msg[0].Trace;
			}
			return (bRet);
		}

		/// <summary>
		/// Returns GetData's result on SC_OK and null on any other code, so callers must test for
		/// null before enumerating. On failure apiMessage gets the first message and trace, or
		/// stays unchanged if the result has no messages. Client exceptions are not caught.
		/// </summary>
		public IEnumerable<AbEntry> QueryDatabase(Clause criteria, AbEntrySchema schema, Scope scope, ref string apiMessage)
		{
			IEnumerable<AbEntry> entries = null;

			AbEntryReadOperation abEntryReadOp = new AbEntryReadOperation(new AbEntryTransformer(schema), schema, scope, criteria);
			QuaneTecClient.Result r = m_client.Execute(m_client.AbEntryRead, abEntryReadOp);
			if (r.Code == StatusCode.SC_OK)
			{
				entries = abEntryReadOp.GetData();
			}
			else if (r.Msg.Count > 0)
			{
				apiMessage = r.Msg[0].Message;
				if (r.Msg[0].Trace != null)
					apiMessage += "\n" + r.Msg[0].Trace;
			}
			return (entries);
		}

		/// <summary>
		/// Opportunity query: it returns null on a non-OK result, and fills apiMessage only when a
		/// message exists.
		/// </summary>
		public IEnumerable<Opportunity> QueryDatabase(Clause criteria, OpportunitySchema schema, Scope scope, ref string apiMessage)
		{
			IEnumerable<Opportunity> entries = null;

			OpportunityReadOperation opportunityReadOp = new OpportunityReadOperation(new OpportunityTransformer(schema), schema, scope, criteria);
			QuaneTecClient.Result r = m_client.Execute(m_client.OpportunityRead, opportunityReadOp);
			if (r.Code == StatusCode.SC_OK)
			{
				entries = opportunityReadOp.GetData();
			}
			else if (r.Msg.Count > 0)
			{
				apiMessage = r.Msg[0].Message;
				if (r.Msg[0].Trace != null)
					apiMessage += "\n" + r.Msg[0].Trace;
			}
			return (entries);
		}

		/// <summary>
		/// Case query with the same null-on-failure contract as the other QueryDatabase overloads.
		/// </summary>
		public IEnumerable<Case> QueryDatabase(Clause criteria, CaseSchema schema, Scope scope, ref string apiMessage)
		{
			IEnumerable<Case> entries = null;

			CaseReadOperation caseReadOp = new CaseReadOperation(new CaseTransformer(schema), schema, scope, criteria);
			QuaneTecClient.Result r = m_client.Execute(m_client.CaseRead, caseReadOp);
			if (r.Code == StatusCode.SC_OK)
			{
				entries = caseReadOp.GetData();
			}
			else if (r.Msg.Count > 0)
			{
				apiMessage = r.Msg[0].Message;
				if (r.Msg[0].Trace != null)
					apiMessage += "\n" + r.Msg[0].Trace;
			}
			return (entries);
		}

		/// <summary>
		/// Address query: null is returned on failure, and exceptions are not caught.
		/// </summary>
		public IEnumerable<Address> QueryDatabase(Clause criteria, AddressSchema schema, Scope scope, ref string apiMessage)
		{
			IEnumerable<Address> entries = null;

			AddressReadOperation addressReadOp = new AddressReadOperation(new AddressTransformer(schema), schema, scope, criteria);
			QuaneTecClient.Result r = m_client.Execute(m_client.AddressRead, addressReadOp);
			if (r.Code == StatusCode.SC_OK)
			{
				entries = addressReadOp.GetData();
			}
			else if (r.Msg.Count > 0)
			{
				apiMessage = r.Msg[0].Message;
				if (r.Msg[0].Trace != null)
					apiMessage += "\n" + r.Msg[0].Trace;
			}
			return (entries);
		}

		/// <summary>
		/// Lead create: CreateWithKey mirrors lead.Key.HasValue, and failures come back as false
		/// plus apiMessage.
		/// </summary>
		public bool Insert(Lead lead, LeadSchema abschema, Scope scope, ref string apiMessage)
		{
			bool bRet = false;
			try
			{
				LeadSaveOperation leadCreateOp = new LeadSaveOperation(new LeadTransformer(abschema), lead);
				leadCreateOp.CreateWithKey = lead.Key.HasValue;
				QuaneTecClient.Result r = m_client.Execute(m_client.LeadCreate, leadCreateOp);
				bRet = (r.Code == StatusCode.SC_OK);
				if (!bRet)
				{
					apiMessage = GetAPIMessage(r);
				}
			}
			catch (Exception ex)
			{
				apiMessage = ex.Message;
				if (ex.StackTrace != null)
					apiMessage += "\n" + ex.StackTrace;
			}
			return (bRet);
		}

		/// <summary>
		/// Runs LeadUpdate on the lead as supplied. Unlike UpdateAddressKey, every value the lead
		/// holds goes into the save operation.
		/// </summary>
		public bool Update(Lead lead, LeadSchema leadschema, Scope scope, ref string apiMessage)
		{
			bool bRet = false;
			try
			{
				LeadSaveOperation leadUpdateOp = new LeadSaveOperation(new LeadTransformer(leadschema), lead);

				QuaneTecClient.Result r = m_client.Execute(m_client.LeadUpdate, leadUpdateOp);
				bRet = (r.Code == StatusCode.SC_OK);
				if (!bRet)
				{
					apiMessage = GetAPIMessage(r);
				}
			}
			catch (Exception ex)
			{
				apiMessage = ex.Message;
				if (ex.StackTrace != null)
					apiMessage += "\n" + ex.StackTrace;
			}
			return (bRet);
		}

		/// <summary>
		/// Lead query: it returns null when the code is not SC_OK, and apiMessage is set only if
		/// the server sent a message.
		/// </summary>
		public IEnumerable<Lead> QueryDatabase(Clause criteria, LeadSchema schema, Scope scope, ref string apiMessage)
		{
			IEnumerable<Lead> entries = null;

			LeadReadOperation leadReadOp = new LeadReadOperation(new LeadTransformer(schema), schema, scope, criteria);
			QuaneTecClient.Result r = m_client.Execute(m_client.LeadRead, leadReadOp);
			if (r.Code == StatusCode.SC_OK)
			{
				entries = leadReadOp.GetData();
			}
			else if (r.Msg.Count > 0)
			{
				apiMessage = r.Msg[0].Message;
				if (r.Msg[0].Trace != null)
					apiMessage += "\n" + r.Msg[0].Trace;
			}
			return (entries);
		}
	}
}
