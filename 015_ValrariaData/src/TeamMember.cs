/*
 * Holds one team-membership row: a team key, a user id, a display name, a role and two rights
 * flags. ParseRow copies these fields in from a BridaTix ITeamMember, and ParseFields writes them
 * back out to one. The identity is a TeamMemberRow key made of the team key and the user id, which
 * SetKey rebuilds. Each method here that changes the team or the user id calls SetKey afterwards.
 * MemberRight combines the audit and modify flags into a single right, and the audit flag takes
 * precedence.
 */
using Valraria.SharedUtilities;

namespace Valraria.Data
{
	public partial class TeamMember : MxAbObject
	{
		internal string team;
		internal string valrariaCode;
		internal string name;
		internal int m_iRole;
		internal int m_iCanModifyOpps;
		internal int m_iAuditTrail;
		/// <summary>
		/// Reset does not clear this field, so it keeps its initial value.
		/// </summary>
		internal int m_iDisableCC = 2;

		public TeamMember( string teamKey, string userKey) : base()
		{
			try
			{
				Reset();
				team = teamKey;
				// The user key is stored as a user id. The User property converts it back to a key
				// on each read.
				valrariaCode = Data.User.GetUserIdFromKey( userKey);
				SetKey();
			}
			catch
			{
				base.Dispose( true);
				throw;
			}
		}

		public TeamMember() : base()
		{
			try
			{
				Reset();
			}
			catch
			{
				base.Dispose( true);
				throw;
			}
		}

 		public void Reset()
		{
			team = "";
			valrariaCode = "";
			name = "";
			m_iRole = 0;
			m_iCanModifyOpps = 0;
			m_iAuditTrail = 0;
			SetKey();
		}

		internal bool ParseRow( BridaTix.ITeamMember pTeamMem)
		{
			// The team key is built from the row's id and type, so it takes the same form as Team
			// keys. The name is not read here, so UserName keeps its previous value.
			team = Data.Team.BuildKey( pTeamMem.Team_Id, pTeamMem.Team_Type);
			valrariaCode = pTeamMem.Owner_Id;
			m_iRole = pTeamMem.Member_Role;
			m_iCanModifyOpps = pTeamMem.Can_Modify_Opp;
			m_iAuditTrail = pTeamMem.Audit_Only;
			SetKey();
			return true;
		}

		internal virtual bool ParseFields( BridaTix.ITeamMember pTeamMem, bool bClearFirst, ref bool bChanged)
		{
			bChanged = false;
			// The owner and team id are written only when bClearFirst is set, that is, when a
			// fresh row is being filled.
			if (bClearFirst)
			{
				pTeamMem.Owner_Id = valrariaCode;
				pTeamMem.Team_Id = Data.Team.ConvertToTeamId( team);
			}

			// The name is always written, but it never sets bChanged. Only role and rights
			// differences do. For example, if the row's role is 2 and m_iRole is 3, the row gets 3
			// and bChanged becomes true.
			pTeamMem.Name = name;
			if (m_iRole != pTeamMem.Member_Role)
			{
				bChanged = true;
				pTeamMem.Member_Role = m_iRole;
			}

			if (m_iCanModifyOpps != pTeamMem.Can_Modify_Opp)
			{
				bChanged = true;
				pTeamMem.Can_Modify_Opp = m_iCanModifyOpps;
			}

			if (m_iAuditTrail != pTeamMem.Audit_Only)
			{
				bChanged = true;
				pTeamMem.Audit_Only = m_iAuditTrail;
			}
			return true;
		}

		internal void SetKey()
		{
			m_key.ObjectName = "TeamMemberRow";
			// The value is the team key, then the delimiter, then the user id. ResetKey reads
			// these two parts back as Value1 and Value2.
			m_key.Value = team + MxKey.DELIM + valrariaCode;
		}

		internal void ResetKey( ref BridaTix.ITeamMember pTeamMem)
		{
			ResetKey( ref pTeamMem, m_key.ToString());
		}

		/// <summary>
		/// Accepts only TeamMemberRow keys and throws on any other kind.
		/// </summary>
		/// <summary>
		/// Sets the team id and owner of the row from a team-member key, as the selector of a
		/// read, update or delete.
		/// </summary>
		internal static void ResetKey( ref BridaTix.ITeamMember pTeamMem, string sKey)
		{
			MxKey key = new MxKey( sKey);
			if (!key.IsForObject( "TeamMemberRow"))
				throw new MxKeyTypeException( sKey);
			// Value1 holds the team key, which is turned back into the row's team id. Value2 is
			// already the owner id.
			pTeamMem.Team_Id = Data.Team.ConvertToTeamId( key.Value1);
			pTeamMem.Owner_Id = key.Value2;
		}

		public override void ResetKey( string sKey)
		{
			MxKey key = new MxKey( sKey);
			// A key of the wrong kind throws before any field is assigned, so the current values
			// stay as they were.
			if (key.IsForObject( "TeamMemberRow"))
			{
				team = key.Value1;
				valrariaCode = key.Value2;
			}
			else
				throw new MxKeyTypeException( sKey);
			SetKey();
		}
		public string Team { get { return team; } }
		public string User { get { return Data.User.GetUserKeyFromId( valrariaCode); } }
		public string UserName { get { return name; } set { name = value; } }
		public virtual TeamMemberRoles MemberRole
		{
			get { return (TeamMemberRoles) m_iRole; }
			set { m_iRole = (int) value; }
		}
		public TeamMemberRights MemberRight
		{
			get
			{
				// The audit flag is checked first, so when both flags are 1 the result is Audit.
				// Any value other than 1 counts as off.
				bool audit = ((1 == m_iAuditTrail));
				if (audit)
					return TeamMemberRights.Audit;
				bool canModify = ((1 == m_iCanModifyOpps));
				if (canModify)
					return TeamMemberRights.Modify;
				return TeamMemberRights.Read;
			}
			set
			{
				// Each case sets both flags, so at most one flag is ever 1 after a set. An enum
				// value not listed here leaves both flags unchanged.
				switch (value)
				{
				case TeamMemberRights.Modify:
					m_iAuditTrail = 0;
					m_iCanModifyOpps = 1;
					break;
				case TeamMemberRights.Audit:
					m_iAuditTrail = 1;
					m_iCanModifyOpps = 0;
					break;
				case TeamMemberRights.Read:
					m_iAuditTrail = 0;
					m_iCanModifyOpps = 0;
					break;
				}
			}
		}

		public override string ToString()
		{
			// Returns the display name, which is empty after Reset or after a ParseRow with no
			// name set.
			return name;
		}

		protected override void Dispose( bool bDisposing)
		{
			base.Dispose( bDisposing);
		}
	}
}
