/*
 * Builds and holds a per-owner set of field definitions, each keyed by an integer index and
 * carrying a MandatoryDefinition state. The constructor picks one of seven fixed tables by owner
 * kind. Each table adds its definitions through AddField, which takes a display value from the
 * given default, then the resource manager, then the customized shared strings from MxAbObject,
 * with the last one found winning. Callers read definitions through the indexer or Fields. The
 * state can be saved and restored with the two ParseMandatoryToString overloads, which only move
 * Optional fields to Mandatory and write out those that are Mandatory.
 */
using System;
using System.Data;
using System.Resources;
using System.Text;
using System.Collections.Specialized;
using System.Collections.Generic;
using Valraria.SharedUtilities;

namespace Valraria.Data
{
	/// <summary>
	/// Contains the current state of the mandatory fields definitions for a user or global.  
	/// </summary>
	[Serializable()]
	public class MandatoryFields
	{
		/// <summary>
		/// Definitions keyed by their index. Because AddField uses Dictionary.Add, a table that
		/// repeats an index throws ArgumentException during construction.
		/// </summary>
		internal Dictionary<int,MandatoryFieldDef> m_FieldCol;
		/// <summary>
		/// This and the next field must both be non-null for AddField to apply customized shared
		/// strings; the public constructor leaves them null.
		/// </summary>
		string m_OwnerAddrBookKey;
		string m_OwnerAddressBookUserId;
		/// <summary>
		/// When null, resource lookups are skipped and the defaults passed to AddField stand.
		/// </summary>
		ResourceManager m_ResMgr;
		MandatoryFieldsOwner m_Owner;
		/// <summary>
		/// Set by whichever Create method the owner selects; stays null for an owner kind with no
		/// table.
		/// </summary>
		string m_OwnerName;

		/// <summary>
		/// Uses no resource manager or address book, so every definition keeps its built-in default
		/// value.
		/// </summary>
		public MandatoryFields(MandatoryFieldsOwner owner) 
		{ 
			InitMe( owner, null, null, null); 
		}
		
		/// <summary>
		/// Passing a resource manager or both address book values lets AddField replace the
		/// built-in defaults for each field.
		/// </summary>
		internal MandatoryFields(MandatoryFieldsOwner owner, string addrBookKey, string addrBookUserId, ResourceManager resMgr) 
		{ 
			InitMe( owner, addrBookKey, addrBookUserId, resMgr); 
		}

		/// <summary>
		/// Resets all state, then fills m_FieldCol for the owner. An owner kind not in the switch
		/// leaves the collection empty and OwnerName null.
		/// </summary>
		private void InitMe(MandatoryFieldsOwner owner, string addrBookKey, string addrBookUserId, ResourceManager resMgr)
		{
			// These must be assigned before the switch below, because each Create method calls
			// AddField, which reads them while the table is being built.
			m_OwnerAddrBookKey = addrBookKey;
			m_OwnerAddressBookUserId = addrBookUserId;
			m_ResMgr = resMgr;
			m_FieldCol = new Dictionary<int,MandatoryFieldDef>();
			m_Owner = owner;
			switch (owner)
			{
				case MandatoryFieldsOwner.Company:	CreateCoFields();	break;
				case MandatoryFieldsOwner.Individual:	CreateIndiFields();	break;
				case MandatoryFieldsOwner.Contact:		CreateContactFields();	break;
				case MandatoryFieldsOwner.CS:			CreateCSFields();	break;
				case MandatoryFieldsOwner.Opportunity:	CreateOpportunityFields();	break;
				case MandatoryFieldsOwner.CampaignAuto:			CreateCampaignAutoFields();	break;
				case MandatoryFieldsOwner.CampaignTradition:			CreateCampaignTraditionFields();	break;
				default:	m_OwnerName = null;	break;
			}
		}

		/// <summary>
		/// Access a field definition by index
		/// </summary>
		public MandatoryFieldDef this[int index] 
		{ 
			// Returns null rather than throwing when no definition has that index. For example,
			// this[9] is null for a Contact owner, whose table has no index 9.
			get { return (m_FieldCol.ContainsKey(index)) ? m_FieldCol[index] : null; } 
		}

		/// <summary>
		/// Returns a generic List containing all field definitions in the collection.
		/// </summary>
		public List<MandatoryFieldDef> Fields 
		{ 
			get 
			{ 
				// A new list is built on each call, so adding or removing entries doesn't touch
				// the collection. The definitions are shared objects, however, so setting Value on
				// one changes this collection's state. Order follows the dictionary's enumeration
				// rather than sorting by index.
				List<MandatoryFieldDef> list = new List<MandatoryFieldDef>(); 
				list.AddRange(m_FieldCol.Values); 
				return list; 
			} 
		}

		/// <summary>
		/// Returns the owner of the mandatory fields definitions.
		/// </summary>
		public MandatoryFieldsOwner Owner { get { return (m_Owner); } }

		/// <summary>
		/// Returns the name of the owner of all the mandatory field definitions.
		/// </summary>
		public string OwnerName { get { return (m_OwnerName); } }

		// Initialize our internal collection of definitions to default
		// for Company fields
		private void CreateCoFields()
		{
			// Every Company definition starts Optional except indices 9, 40, 9000 and 9001, which
			// are AlwaysMandatory and cannot be changed by ParseMandatoryToString.
			m_OwnerName = ar.coe(17532);
			AddField(ar.coe(25626), ar.coe(9252), 37, MandatoryDefinition.Optional );
			AddField(ar.coe(27886), ar.coe(122329), 10, MandatoryDefinition.Optional );
			AddField(ar.coe(27802), ar.coe(122339), 11, MandatoryDefinition.Optional );
			AddField(ar.coe(25379) /* file under cat */, ar.coe(5576), 36, MandatoryDefinition.Optional );
			AddField(ar.coe(27718), ar.coe(122349), 12, MandatoryDefinition.Optional );
			// Index 9 is AlwaysMandatory here but Optional in the Individual table, so a saved
			// string can raise it only for Individual owners.
			AddField(ar.coe(30730), ar.coe(17532), 9, MandatoryDefinition.AlwaysMandatory );
			AddField(ar.coe(27694), ar.coe(24259), 15, MandatoryDefinition.Optional );
			AddField(ar.coe(31646), ar.coe(24388), 7, MandatoryDefinition.Optional );
			AddField(ar.coe(31556), ar.coe(24399), 8, MandatoryDefinition.Optional );
			AddField(ar.coe(25400), ar.coe(122359), 35, MandatoryDefinition.Optional );
			AddField(ar.coe(26485), ar.coe(122249), 30, MandatoryDefinition.Optional);
			AddField(ar.coe(31413), ar.coe(122257), 32, MandatoryDefinition.Optional);
			AddField(ar.coe(31371), ar.coe(122265), 34, MandatoryDefinition.Optional);
			AddField(ar.coe(26420), ar.coe(15256), 29, MandatoryDefinition.Optional);
			AddField(ar.coe(26255), ar.coe(15274), 31, MandatoryDefinition.Optional);
			AddField(ar.coe(26218), ar.coe(15294), 33, MandatoryDefinition.Optional);
			AddField(ar.coe(25739), ar.coe(83868), 9000, MandatoryDefinition.AlwaysMandatory);
			AddField(ar.coe(25269), ar.coe(15213), 40, MandatoryDefinition.AlwaysMandatory);
			AddField(ar.coe(122273), ar.coe(83892), 43, MandatoryDefinition.Optional );
			AddField(ar.coe(122301), ar.coe(53475), 41, MandatoryDefinition.Optional );
			AddField(ar.coe(25117), ar.coe(24276), 18, MandatoryDefinition.Optional );
			AddField(ar.coe(24641), ar.coe(15060), 17, MandatoryDefinition.Optional );
			AddField(ar.coe(24905), ar.coe(24291), 19, MandatoryDefinition.Optional );
			AddField(ar.coe(25032), ar.coe(24197), 21, MandatoryDefinition.Optional );
			AddField(ar.coe(24590), ar.coe(15080), 20, MandatoryDefinition.Optional );
			AddField(ar.coe(24839), ar.coe(24212), 22, MandatoryDefinition.Optional );
			AddField(ar.coe(25075), ar.coe(24246), 24, MandatoryDefinition.Optional );
			AddField(ar.coe(26587), ar.coe(15100), 23, MandatoryDefinition.Optional );
			AddField(ar.coe(24773), ar.coe(24133), 25, MandatoryDefinition.Optional );
			AddField(ar.coe(24990), ar.coe(24167), 27, MandatoryDefinition.Optional );
			AddField(ar.coe(26536), ar.coe(83806), 26, MandatoryDefinition.Optional );
			AddField(ar.coe(24707), ar.coe(24182), 28, MandatoryDefinition.Optional );
			AddField(ar.coe(25788), ar.coe(83826), 9001, MandatoryDefinition.AlwaysMandatory);
			AddField(ar.coe(27744), ar.coe(122193), 13, MandatoryDefinition.Optional );	// web
			AddField(ar.coe(122201), ar.coe(24115), 16, MandatoryDefinition.Optional );	// FI
			AddField(ar.coe(27661), ar.coe(122221), 14, MandatoryDefinition.Optional );	// ResolutionOn
		}
		
		// Initialize our internal collection of definitions to default
		// for Individual fields
		private void CreateIndiFields()
		{
			// Same indices as the Company table plus 1 to 6. Index 4 is AlwaysMandatory and index
			// 9 is Optional instead, leaving 4, 40, 9000 and 9001 as the fixed fields.
			m_OwnerName = ar.coe(17420);
			AddField(ar.coe(25626), ar.coe(9252), 37, MandatoryDefinition.Optional );
			AddField(ar.coe(27886), ar.coe(122329), 10, MandatoryDefinition.Optional );
			AddField(ar.coe(27802), ar.coe(122339), 11, MandatoryDefinition.Optional );
			AddField(ar.coe(25379) /* file under cat */, ar.coe(5576), 36, MandatoryDefinition.Optional );
			AddField(ar.coe(27718), ar.coe(122349), 12, MandatoryDefinition.Optional );
			AddField(ar.coe(31009), ar.coe(17532), 9, MandatoryDefinition.Optional );
			AddField(ar.coe(27694), ar.coe(24259), 15, MandatoryDefinition.Optional );
			AddField(ar.coe(31646), ar.coe(24388), 7, MandatoryDefinition.Optional );
			AddField(ar.coe(31556), ar.coe(24399), 8, MandatoryDefinition.Optional );
			AddField(ar.coe(25400), ar.coe(122359), 35, MandatoryDefinition.Optional );
			AddField(ar.coe(26485), ar.coe(122249), 30, MandatoryDefinition.Optional);
			AddField(ar.coe(31413), ar.coe(122257), 32, MandatoryDefinition.Optional);
			AddField(ar.coe(31371), ar.coe(122265), 34, MandatoryDefinition.Optional);
			AddField(ar.coe(26420), ar.coe(15256), 29, MandatoryDefinition.Optional);
			AddField(ar.coe(26255), ar.coe(15274), 31, MandatoryDefinition.Optional);
			AddField(ar.coe(26218), ar.coe(15294), 33, MandatoryDefinition.Optional);
			AddField(ar.coe(31285), ar.coe(24467), 2, MandatoryDefinition.Optional );
			AddField(ar.coe(25739), ar.coe(83868), 9000, MandatoryDefinition.AlwaysMandatory);
			AddField(ar.coe(25269), ar.coe(15213), 40, MandatoryDefinition.AlwaysMandatory);
			AddField(ar.coe(31142), ar.coe(24565), 4, MandatoryDefinition.AlwaysMandatory );
			AddField(ar.coe(122273), ar.coe(83892), 43, MandatoryDefinition.Optional );
			AddField(ar.coe(31209), ar.coe(15153), 3, MandatoryDefinition.Optional );
			AddField(ar.coe(31244), ar.coe(122232), 1, MandatoryDefinition.Optional );
			AddField(ar.coe(122301), ar.coe(53475), 41, MandatoryDefinition.Optional );
			AddField(ar.coe(25117), ar.coe(24276), 18, MandatoryDefinition.Optional );
			AddField(ar.coe(24641), ar.coe(15060), 17, MandatoryDefinition.Optional );
			AddField(ar.coe(24905), ar.coe(24291), 19, MandatoryDefinition.Optional );
			AddField(ar.coe(25032), ar.coe(24197), 21, MandatoryDefinition.Optional );
			AddField(ar.coe(24590), ar.coe(15080), 20, MandatoryDefinition.Optional );
			AddField(ar.coe(24839), ar.coe(24212), 22, MandatoryDefinition.Optional );
			AddField(ar.coe(25075), ar.coe(24246), 24, MandatoryDefinition.Optional );
			AddField(ar.coe(26587), ar.coe(15100), 23, MandatoryDefinition.Optional );
			AddField(ar.coe(24773), ar.coe(24133), 25, MandatoryDefinition.Optional );
			AddField(ar.coe(24990), ar.coe(24167), 27, MandatoryDefinition.Optional );
			AddField(ar.coe(26536), ar.coe(83806), 26, MandatoryDefinition.Optional );
			AddField(ar.coe(24707), ar.coe(24182), 28, MandatoryDefinition.Optional );
			AddField(ar.coe(31166), ar.coe(24496), 5, MandatoryDefinition.Optional );
            AddField(ar.coe(25788), ar.coe(83826), 9001, MandatoryDefinition.AlwaysMandatory);
			AddField(ar.coe(31084), ar.coe(24505), 6, MandatoryDefinition.Optional );
			AddField(ar.coe(27744), ar.coe(122193), 13, MandatoryDefinition.Optional );	// web
			AddField(ar.coe(122201), ar.coe(24115), 16, MandatoryDefinition.Optional );	// FI
			AddField(ar.coe(27661), ar.coe(122221), 14, MandatoryDefinition.Optional );	// ResolutionOn
		}
		
		// Initialize our internal collection of definitions to default
		// for Contact fields
		private void CreateContactFields()
		{
			// Uses the Individual indices without 9 to 15, 37 and 43, and adds index 38, which no
			// other table here defines. Indices 4, 40, 9000 and 9001 start AlwaysMandatory.
			m_OwnerName = ar.coe(17412);
			AddField(ar.coe(25379), ar.coe(5576), 36, MandatoryDefinition.Optional );
			AddField(ar.coe(31646), ar.coe(24388), 7, MandatoryDefinition.Optional );
			AddField(ar.coe(31556), ar.coe(24399), 8, MandatoryDefinition.Optional );
			AddField(ar.coe(25400), ar.coe(122359), 35, MandatoryDefinition.Optional );
			AddField(ar.coe(26485), ar.coe(122249), 30, MandatoryDefinition.Optional);
			AddField(ar.coe(31413), ar.coe(122257), 32, MandatoryDefinition.Optional);
			AddField(ar.coe(31371), ar.coe(122265), 34, MandatoryDefinition.Optional);
			AddField(ar.coe(26420), ar.coe(15256), 29, MandatoryDefinition.Optional);
			AddField(ar.coe(26255), ar.coe(15274), 31, MandatoryDefinition.Optional);
			AddField(ar.coe(26218), ar.coe(15294), 33, MandatoryDefinition.Optional);
			AddField(ar.coe(32655), ar.coe(24467), 2, MandatoryDefinition.Optional );
            AddField(ar.coe(25739), ar.coe(83868), 9000, MandatoryDefinition.AlwaysMandatory);
			AddField(ar.coe(25269), ar.coe(15213), 40, MandatoryDefinition.AlwaysMandatory);
			AddField(ar.coe(32700), ar.coe(24565), 4, MandatoryDefinition.AlwaysMandatory );
			AddField(ar.coe(32677), ar.coe(15153), 3, MandatoryDefinition.Optional );
			AddField(ar.coe(32766), ar.coe(122232), 1, MandatoryDefinition.Optional );
			AddField(ar.coe(122301), ar.coe(53475), 41, MandatoryDefinition.Optional );
			AddField(ar.coe(25117), ar.coe(24276), 18, MandatoryDefinition.Optional );
			AddField(ar.coe(24641), ar.coe(15060), 17, MandatoryDefinition.Optional );
			AddField(ar.coe(24905), ar.coe(24291), 19, MandatoryDefinition.Optional );
			AddField(ar.coe(25032), ar.coe(24197), 21, MandatoryDefinition.Optional );
			AddField(ar.coe(24590), ar.coe(15080), 20, MandatoryDefinition.Optional );
			AddField(ar.coe(24839), ar.coe(24212), 22, MandatoryDefinition.Optional );
			AddField(ar.coe(25075), ar.coe(24246), 24, MandatoryDefinition.Optional );
			AddField(ar.coe(26587), ar.coe(15100), 23, MandatoryDefinition.Optional );
			AddField(ar.coe(24773), ar.coe(24133), 25, MandatoryDefinition.Optional );
			AddField(ar.coe(24990), ar.coe(24167), 27, MandatoryDefinition.Optional );
			AddField(ar.coe(26536), ar.coe(83806), 26, MandatoryDefinition.Optional );
			AddField(ar.coe(24707), ar.coe(24182), 28, MandatoryDefinition.Optional );
			AddField(ar.coe(32593), ar.coe(24496), 5, MandatoryDefinition.Optional );
            AddField(ar.coe(25788), ar.coe(83826), 9001, MandatoryDefinition.AlwaysMandatory);
			AddField(ar.coe(32463), ar.coe(83838), 38, MandatoryDefinition.Optional );
			AddField(ar.coe(32614), ar.coe(24505), 6, MandatoryDefinition.Optional );
			AddField(ar.coe(122201), ar.coe(24115), 16, MandatoryDefinition.Optional );	// FI
		}

		private void CreateCSFields()
		{
			// Four definitions start AlwaysMandatory (indices 327698, 327707, 327681 and 327696);
			// the rest are Optional.
			m_OwnerName = ar.coe(5384);
			AddField( ar.coe(11113), ar.coe(8222), 327705 /* Summary */, MandatoryDefinition.Optional );
			AddField( ar.coe(10812), ar.coe(83749), 327690 /* Log A Call */, MandatoryDefinition.Optional );
			AddField( ar.coe(11651), ar.coe(83660), 327689 /* Follow Up Required */, MandatoryDefinition.Optional );
			AddField( ar.coe(11893), ar.coe(83703), 327686 /* Resolved On */, MandatoryDefinition.Optional );
			AddField( ar.coe(10905), ar.coe(83587), 327706 /* Call back by */, MandatoryDefinition.Optional );
			AddField( ar.coe(11814), ar.coe(83598), 327697 /* Time Spent */, MandatoryDefinition.Optional );
			AddField( ar.coe(11844), ar.coe(83609), 327685 /* Closed */, MandatoryDefinition.Optional );
			AddField( ar.coe(11934), ar.coe(83621), 327684 /* Priority */, MandatoryDefinition.Optional );
			AddField( ar.coe(11732), ar.coe(4687), 327687 /* Status */, MandatoryDefinition.Optional );
			AddField( ar.coe(11156), ar.coe(17412), 327709 /* Contact */, MandatoryDefinition.Optional );
			AddField( ar.coe(11189), ar.coe(27932), 327698 /* User */, MandatoryDefinition.AlwaysMandatory );
			AddField( ar.coe(10489), ar.coe(122239), 327691 /* Solution */, MandatoryDefinition.Optional );
			AddField( ar.coe(12089), ar.coe(3343), 327682 /* Entry By */, MandatoryDefinition.Optional );
			AddField( ar.coe(11752), ar.coe(10093), 327707 /* Category */, MandatoryDefinition.AlwaysMandatory );
			AddField( ar.coe(12272), ar.coe(9758), 327700 /* Source */, MandatoryDefinition.Optional );
			AddField( ar.coe(122126), ar.coe(122150), 327701 /* Resolution */, MandatoryDefinition.Optional );
			AddField( ar.coe(10749), ar.coe(83396), 327699 /* Reason */, MandatoryDefinition.Optional );
			AddField( ar.coe(12007), ar.coe(12027), 327683 /* Entered On */, MandatoryDefinition.Optional );
			AddField( ar.coe(122166), ar.coe(122063), 327708 /* Company */, MandatoryDefinition.Optional );
			AddField( ar.coe(5248), ar.coe(5266), 327681 /* Date */, MandatoryDefinition.AlwaysMandatory );
			AddField( ar.coe(10622), ar.coe(10513), 327696 /* Area */, MandatoryDefinition.AlwaysMandatory );
		}
		
		private void CreateOpportunityFields()
		{
			// All fourteen definitions, indices 1 to 14, start Optional, so any of them can be
			// made Mandatory by ParseMandatoryToString.
			m_OwnerName = ar.coe(19326);
			AddField(ar.coe(52068), ar.coe(19210), 13, MandatoryDefinition.Optional );
			AddField( ar.coe(13387), ar.coe(4687), 8, MandatoryDefinition.Optional );
			AddField( ar.coe(12798), ar.coe(83431), 5, MandatoryDefinition.Optional );
			AddField( ar.coe(122078), ar.coe(121987), 9, MandatoryDefinition.Optional );
			AddField( ar.coe(15403), ar.coe(83346), 12, MandatoryDefinition.Optional );
			AddField( ar.coe(14220), ar.coe(54914), 11, MandatoryDefinition.Optional );
			AddField( ar.coe(25329), ar.coe(55052), 4, MandatoryDefinition.Optional );
			AddField( ar.coe(14247), ar.coe(17412), 1, MandatoryDefinition.Optional );
			AddField( ar.coe(15608), ar.coe(27932), 3, MandatoryDefinition.Optional );
			AddField( ar.coe(14146), ar.coe(55070), 6, MandatoryDefinition.Optional );
			AddField( ar.coe(15669), ar.coe(15567), 2, MandatoryDefinition.Optional );
			AddField( ar.coe(122007), ar.coe(122039), 10, MandatoryDefinition.Optional );
			AddField( ar.coe(121928), ar.coe(121958), 14, MandatoryDefinition.Optional );
			AddField( ar.coe(13412), ar.coe(10093), 7, MandatoryDefinition.Optional );
		}

		private void CreateCampaignAutoFields()
		{
			// Shares its resource keys with CreateCampaignTraditionFields; only index 9000 starts
			// AlwaysMandatory.
			m_OwnerName = ar.coe(121976);
			AddField( ar.coe(89029), ar.coe(121867), 9000, MandatoryDefinition.AlwaysMandatory );
			AddField( ar.coe(121881), ar.coe(4687), 9, MandatoryDefinition.Optional );
			AddField( ar.coe(88396), ar.coe(83346), 7, MandatoryDefinition.Optional );
			AddField( ar.coe(88500), ar.coe(54914), 6, MandatoryDefinition.Optional );
			// The same resource key sits at index 3 in CreateCampaignTraditionFields, so a saved
			// entry for this field keyed for one campaign table doesn't match the other.
			AddField( ar.coe(89073), ar.coe(27932), 4, MandatoryDefinition.Optional );
			AddField( ar.coe(121905), ar.coe(10093), 8, MandatoryDefinition.Optional );
		}

		private void CreateCampaignTraditionFields()
		{
			m_OwnerName = ar.coe(119750);
			AddField( ar.coe(89029), ar.coe(121867), 9000, MandatoryDefinition.AlwaysMandatory );
			AddField( ar.coe(121881), ar.coe(4687), 9, MandatoryDefinition.Optional );
			AddField( ar.coe(88396), ar.coe(83346), 7, MandatoryDefinition.Optional );
			AddField( ar.coe(88500), ar.coe(54914), 6, MandatoryDefinition.Optional );
			AddField( ar.coe(89073), ar.coe(27932), 3, MandatoryDefinition.Optional );
			// Index 2 exists only in this campaign table, not in CreateCampaignAutoFields.
			AddField( ar.coe(119771), ar.coe(15567), 2, MandatoryDefinition.Optional );
			AddField( ar.coe(121905), ar.coe(10093), 8, MandatoryDefinition.Optional );
		}

		private void AddField(string resource, string defValue, int index)
		{
			AddField(resource, defValue, index, MandatoryDefinition.Optional);
		}

		/// <summary>
		/// Value precedence, lowest to highest: defValue, then a non-empty resource string for the
		/// key, then an entry in the customized shared strings. The shared strings are fetched on
		/// each call, so once per field added.
		/// </summary>
		private void AddField(string resource, string defValue, int index, MandatoryDefinition val)
		{
			// GetString gives null for a missing key; IsNullOrEmpty keeps the default in that case
			// and for an empty resource.
			if (m_ResMgr != null && !string.IsNullOrEmpty(m_ResMgr.GetString(resource)))
			{
				defValue = m_ResMgr.GetString(resource);
			}
			if (m_OwnerAddrBookKey != null && m_OwnerAddressBookUserId != null)
			{
				NameValueCollection col = MxAbObject.GetCustomizedSharedStrings(m_OwnerAddrBookKey,m_OwnerAddressBookUserId);
				// Only null is checked, so a key present with an empty string still replaces the
				// value.
				if (col[resource] != null)
				{
					defValue = col[resource];
				}
			}
			MandatoryFieldDef def = new MandatoryFieldDef(defValue, index, val);
			// Dictionary.Add throws ArgumentException on a repeated index, which aborts
			// construction partway through the table.
			m_FieldCol.Add(def.Index, def);
		}
		
		// Parsing routine - used to set enum states for mandatory fields accessed from comma-delimitted string
		// where string is of format 	{fieldIndex}:{intValueOfState}, 	....
		// e.g. 			"37:2,10:2, 33:1,32:1,27:0"	
		// only states other than the default optional can be passed in the string
		internal void ParseMandatoryToString(string mandStr)
		{
			// Null or empty input leaves every state unchanged.
			if (!string.IsNullOrEmpty(mandStr)) 
			{
				char [] ch = {(char)44}; // ascii for a comma

				// Empty pieces from doubled or trailing commas are skipped by the check below.
				string [] mandItems = mandStr.Split(ch);
				for (int i = 0; i < mandItems.Length; i++) 
				{
					string itemVal = mandItems[i];
					if (!string.IsNullOrEmpty(itemVal)) 
					{
						string [] items = itemVal.Split(new char [] {(char)58}); // ascii for :
						// Convert.ToInt32 accepts surrounding spaces, so " 33:1" parses as field
						// 33. A piece without a colon throws IndexOutOfRangeException at items[1],
						// and non-numeric text throws FormatException; in both cases pieces
						// earlier in the string have already been applied.
						int fieldIndex = Convert.ToInt32(items[0]);
						int defIndex = Convert.ToInt32(items[1]);
						// For a Company owner given "37:2,9000:1,99:2,27:0", field 37 becomes
						// Mandatory. 9000 is skipped because it is AlwaysMandatory, 99 has no
						// definition, and 27 is skipped because state 0 is neither 1 nor 2. The
						// method therefore never lowers a state or touches AlwaysMandatory fields.
						if ((defIndex == 1 || defIndex == 2) && m_FieldCol.ContainsKey(fieldIndex) && m_FieldCol[fieldIndex].Value == MandatoryDefinition.Optional) 
						{
							// setting the only state we care to change...
							m_FieldCol[fieldIndex].Value = MandatoryDefinition.Mandatory;
						}
					}
				}
			}
		}


		// returns the string that could be used to re-inflate the MandatoryFields object.
		// e.g. A string that could be passed to ParseMandatoryToString()
		internal string ParseMandatoryToString()
		{
			// Only fields whose state is Mandatory are written; Optional and AlwaysMandatory
			// states come from the tables on construction and need not be stored.
			StringBuilder sb = new StringBuilder();
			bool first = true;
			foreach (MandatoryFieldDef field in (m_FieldCol.Values)) 
			{
				if (field.Value == MandatoryDefinition.Mandatory) 
				{
					// The first flag puts the separator between entries only, never before the
					// first one.
					if (first) 
					{
						first = false;
					} 
					else 
					{
						sb.Append(ar.coe(23065));
					}
					// Each entry is formatted from the field index and the numeric enum value.
					// With no Mandatory fields the result is an empty string, which the parsing
					// overload treats as no change.
					sb.Append(string.Format(ar.coe(119794), field.Index, Convert.ToInt32(field.Value)));
				}
			}
			return (sb.ToString());
		}
	}
}
