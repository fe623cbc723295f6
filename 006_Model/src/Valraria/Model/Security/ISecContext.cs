/*
 * Gathers the security state of one user: its UidKey, role, privileges and application id. It also
 * holds checks that classify other user ids, lists of user ids whose calendars and hotlists may be
 * fully used or only read, and one security handler for each kind of record.
 */
using System.Collections.Generic;

namespace Valraria.Model.Security
{
	public interface ISecContext
	{
		UidKey User { get; }
		IRole Role { get; }
		IPrivilege Privilege { get; }

		/// <summary>
		/// Each check takes a user id as a string.
		/// </summary>
		bool IsMe(string uid);
		bool IsMember(string uid);
		IEnumerable<string> HaveFullAccessToCalendarOf();
		IEnumerable<string> HaveReadAccessToCalendarOf();
		IEnumerable<string> HaveFullAccessToHotlistOf();
		IEnumerable<string> HaveReadAccessToHotlistOf();
		string ApplicationId { get; }
		bool IsPublic(string uid);
		bool IsMulti(string uid);
		/// <summary>
		/// The handler properties return concrete handler classes, one for each record kind, from
		/// address book entries to user groups.
		/// </summary>
		AbEntrySecHandler AbEntryHandler { get; }
		OpportunitySecHandler OpportunityHandler { get; }
		CaseSecHandler CaseHandler { get; }
		LeadSecHandler LeadHandler { get; }
		TaskSecHandler TaskHandler { get; }
		ApptSecHandler ApptHandler { get; }
		UdfSecHandler UdfHandler { get; }
		UdfSetupSecHandler UdfSetupHandler { get; }
		CustomSecHandler CustomHandler { get; }
		CustomChildSecHandler CustomChildHandler { get; }
		DocumentSecHandler DocumentSecHandler { get; }
		InteractionSecHandler InteractionSecHandler { get; }
		CampaignSecHandler CampaignSecHandler { get; }
		PhoneLogSecHandler PhoneLogSecHandler { get; }
		UserGroupSecHandler UserGroupSecHandler { get; }
	}
}
