using System;
using System.Runtime.InteropServices;
using Valraria.SharedUtilities;

namespace Valraria.Data
{
    /// <summary>
    /// A class for accessing the Team records of an address book database.
    /// </summary>
    /// <remarks>
    /// This class uses the MA API MaAccess interface to perform
    /// all operations.
    /// </remarks>
    /// <seealso cref="Team"/>
    /// <seealso cref="SalesTeam"/>
    /// <seealso cref="MarketingTeam"/>
    /// <seealso cref="MxAbAccess"/>
    public class TeamAccess : MxAbAccess
    {
        /// <summary>
        /// teamApi and teamMemberApi act as reusable cursors whose criteria are set per call. Every
        /// method clears them first so that criteria from a previous call do not leak in. Two calls
        /// on one instance at the same time would share them.
        /// </summary>
        private BridaTix.ITeam teamApi;

        private BridaTix.ITeamMember teamMemberApi;

        private UserAccess userAccess;

        /// <summary>
        /// Returns an array of teams for the database defined in the login string.
        /// </summary>
        /// <returns>Return an array of teams for the database defined in the login string.</returns>
        /// <seealso cref="Team"/>
        /// <seealso cref="TeamList"/>
        public TeamList ReadList()
        {
            return this.MakeList(null);
        }

        /// <summary>
        /// Walks every record matching the criteria set below and builds a Sales or Marketing team
        /// object for each.
        /// </summary>
        private TeamList MakeList(string teamKey)
        {
            TeamList teamList = new TeamList();

            try
            {
                this.teamApi.Clear();
                this.teamApi.Dynamic_Team = 0;

                if (this.teamApi.Select(0))
                {
                    do
                    {
                        Team team = null;
                        // Any Team_Type other than Sales becomes a MarketingTeam.
                        if (this.teamApi.Team_Type == (int)TeamTypes.Sales)
                        {
                            team = new SalesTeam();
                        }
                        else
                        {
                            team = new MarketingTeam();
                        }
                        team.SetFieldLabels(this.m_pMaHost, this.m_sLoginString, this.fieldNamesResource);
                        // Records that LoadFromTeam rejects are left out of the list without an
                        // error.
                        if (team.LoadFromTeam(this.teamApi))
                        {
                            teamList.Add(team);
                        }
                    } while (this.teamApi.GetNext());
                    this.teamApi.EndSelect();
                }
                else
                {
                    // A failed Select with event code 2007 is treated as an empty result and
                    // returns an empty list. Any other code throws with the API's own description.
                    if (this.teamApi.GetLastEventCode() != 2007)
                    {
                        throw new MxMaAccessReadException(this.teamApi.GetLastEventDesc());
                    }
                }
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }

            return teamList;
        }

        /// <summary>
        /// Constructor initializes and authenticates the MaAccess interfaces.
        /// </summary>
        /// <param name="maHost">The MA API MaAccess interface.</param>
        /// <param name="loginString">Login string for the database being referenced, must be the maAccessAlias only.</param>
        public TeamAccess(BridaTix.IMaHost maHost, string loginString)
        {
            // Set only after every object is created. If any step throws, the finally runs the
            // base release and the exception still propagates to the caller.
            bool objectsCreated = false;

            try
            {
                // Initialize and Authenticate Owner API
                this.InitAbFields(ref maHost, loginString);

                // Initialize MaAccess items
                this.teamApi = maHost.CreateObject("ABTeam", loginString) as BridaTix.ITeam;
                // The 'as' casts yield null, not an exception, if the created object does not
                // implement the interface.
                this.teamMemberApi = maHost.CreateObject("ABTeamMember", loginString) as BridaTix.ITeamMember;

                // Create User Access 
                this.userAccess = new UserAccess(maHost, loginString);

                objectsCreated = true;
            }
            finally
            {
                if (!objectsCreated)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Releases the Team and TeamMember objects.
        /// </summary>
        private void ReleaseObjects()
        {
            // Release all dependent objects
            MxAccess.ReleaseComObject(this.teamApi);
            MxAccess.ReleaseComObject(this.teamMemberApi);
        }

        /// <summary>
        /// Releases the owned objects.
        /// </summary>
        /// <param name="disposing">True when called from Dispose.</param>
        protected override void Dispose(bool disposing)
        {
            // The team and team member objects are released before the base class. The finally
            // makes sure the base release runs even if releasing them throws. The finalizer path
            // touches only the base.
            if (disposing)
            {
                try
                {
                    this.ReleaseObjects();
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
        /// Adds a new team to the database defined by the connection string.
        /// The new team will have a unique TeamKey property assigned which can
        /// be retreived by calling THe Team.Key property for the team object. 
        /// </summary>
        /// <param name="team">Team object to add to the database.</param>
        /// <seealso cref="Team"/>
        public void Insert(Team team)
        {
            try
            {
                // Cleared so that fields from an earlier call do not end up in the new record.
                teamApi.Clear();
                bool nonNullUpdatedOnly = false;
                if (!team.SaveTo(
                    this.teamApi,
                    true, 
                    ref nonNullUpdatedOnly))
                {
                    throw new MxSaveObjectPropsException();
                }

                if (this.teamApi.Insert() == false)
                {
                    throw new MxMaAccessInsertException(this.teamApi.GetLastEventDesc());
                }

                // Reloads from the inserted record so the team object picks up the key assigned on
                // insert. The nonNullUpdatedOnly result is not used on insert.
                team.LoadFromTeam(this.teamApi);
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
        }

        /// <summary>
        /// Updates the properties of a team attached in the connection string database.
        /// The team to update must have its TeamKey property properly assigned. If the Team
        /// key is not set the team will not be updated.
        /// </summary>
        /// <param name="team">Team object to update in the database.</param>
        /// <remarks>If the team cannot be found by the TeamKey property an exception is generated.</remarks>
        public void Update(Team team)
        {
            try
            {
                this.teamApi.Clear();
                string key = team.m_key.ToString();
                Team.FillFromKeyString(ref this.teamApi, key);
                // Select(1) looks up the single team identified by the key. No match throws
                // MxFindObjectException.
                if (this.teamApi.Select(1))
                {
                    bool nonNullUpdatedOnly = false;
                    if (!team.SaveTo(
                        this.teamApi,
                        false, 
                        ref nonNullUpdatedOnly))
                    {
                        throw new MxSaveObjectPropsException();
                    }

                    // When SaveTo reports that no non-null property changed, Update is skipped and
                    // the team object is not reloaded. EndSelect still runs.
                    if (nonNullUpdatedOnly)
                    {
                        if (this.teamApi.Update() == false)
                        {
                            throw new MxMaAccessUpdateException(this.teamApi.GetLastEventDesc());
                        }
                        team.LoadFromTeam(this.teamApi);
                    }

                    this.teamApi.EndSelect();
                }
                else
                {
                    throw new MxFindObjectException();
                }
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
        }

        /// <summary>
        /// Deletes the team in the connected database which matches the teamkey parameter.
        /// </summary>
        /// <param name="teamKey">Unique Team Key for the team to be deleted.</param>
        public void Delete(string teamKey)
        {
            try
            {
                bool throwParamException = false;
                // The key must be for a Sales Team or a Marketing Team, otherwise
                // MxKeyTypeException is thrown before any database access. The MxKey is disposed
                // before the throw.
                using (MxKey key = new MxKey(teamKey))
                {
                    if (key.IsForObject("Sales Team") == false)
                    {
                        if (key.IsForObject("Marketing Team") == false)
                        {
                            throwParamException = true;
                        }
                    }
                }

                if (throwParamException)
                {
                    throw new MxKeyTypeException(teamKey);
                }

                // Set select criteria to add team members
                this.teamApi.Clear();
                Team.FillFromKeyString(ref this.teamApi, teamKey);

                this.teamMemberApi.Clear();
                // Member selection uses the Team_Id that FillFromKeyString put on the team object.
                this.teamMemberApi.Team_Id = this.teamApi.Team_Id;
                // Members are deleted before the team. If a member delete fails, the team and the
                // remaining members stay. If the team is then not found, the members already
                // deleted stay deleted.
                if (this.teamMemberApi.Select(0))
                {
                    do
                    {
                        if (this.teamMemberApi.Delete() == false)
                        {
                            throw new MxMaAccessDeleteException();
                        }
                    } while (this.teamMemberApi.GetNext());
                }
                // Runs whether or not any member was found.
                this.teamMemberApi.EndSelect();

                if (this.teamApi.Select(1))
                {
                    if (this.teamApi.Delete() == false)
                    {
                        throw new MxMaAccessDeleteException();
                    }
                    this.teamApi.EndSelect();
                }
                else
                {
                    throw new MxFindObjectException();
                }
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
        }

        /// <summary>
        /// Deletes the team in the connected database which matches the teamkey parameter.
        /// </summary>
        /// <param name="team">Team object to delete from the database.</param>
        public void Delete(Team team)
        {
            this.Delete(team.m_key.ToString());
        }

        /// <summary>
        /// Reteives a team for the database defined in the current login string which matches the teamKey.
        /// </summary>
        /// <param name="teamKey">Unique Team Key for the team to be retreived.</param>
        /// <returns>A team for the database defined in the current login string which matches the teamKey.</returns>
        public Team GetTeam(string teamKey)
        {
            // A null or empty key returns null without touching the API, the same as a key that
            // matches no team.
            if (teamKey != null)
            {
                if (teamKey.CompareTo("") != 0)
                {
                    try
                    {
                        this.teamApi.Clear();
                        Team.FillFromKeyString(ref this.teamApi, teamKey);
                        if (this.teamApi.Select(1))
                        {
                            Team team = null;
                            if (this.teamApi.Team_Type == (int)TeamTypes.Sales)
                            {
                                team = new SalesTeam();
                            }
                            else
                            {
                                team = new MarketingTeam();
                            }
                            team.SetFieldLabels(this.m_pMaHost, this.m_sLoginString, this.fieldNamesResource);
                            team.LoadFromTeam(this.teamApi);
                            return team;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    catch (COMException e)
                    {
                        throw new MxMaAccessComException(e.ToString());
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Create a team membership matching the specified parameters.
        /// </summary>
        /// <param name="teamMember">TeamMember object to add to databse.</param>
        public void AddTeamMember(TeamMember teamMember)
        {
            try
            {
                this.teamMemberApi.Clear();
                bool nonNullUpdatedOnly = false;
                if (!teamMember.ParseFields(
                    this.teamMemberApi,
                    true, 
                    ref nonNullUpdatedOnly))
                {
                    throw new MxSaveObjectPropsException();
                }

                if (teamMemberApi.Insert() == false)
                {
                    throw new MxMaAccessInsertException(this.teamMemberApi.GetLastEventDesc());
                }

                // Refreshes the member from the inserted record.
                teamMember.ParseRow(this.teamMemberApi);
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
        }

        /// <summary>
        /// Create a team membership matching the specified parameters.
        /// </summary>
        /// <param name="teamKey">Unique team key.</param>
        /// <param name="userKey">Unique user key.</param>
        /// <param name="userName">Displayed name for the user within any team member list.</param>
        /// <param name="role">Member role within the team.</param>
        /// <param name="right">Member rights within the team.</param>
        /// <returns>TeamMember object</returns>
        public TeamMember AddTeamMember(
            string teamKey,
            string userKey,
            string userName,
            TeamMemberRoles role,
            TeamMemberRights right)
        {
            var teamMember =
                new TeamMember()
                {
                    team = teamKey,
                    valrariaCode = User.GetUserIdFromKey(userKey),
                    name = userName,
                    MemberRole = role,
                    MemberRight = right
                };
            this.AddTeamMember(teamMember);
            return teamMember;
        }

        /// <summary>
        /// Create a team membership matching the specified parameters.
        /// </summary>
        /// <param name="teamKey">Unique team key.</param>
        /// <param name="user">User object.</param>
        /// <returns>TeamMember object</returns>
        public TeamMember AddTeamMember(
            string teamKey, 
            User user)
        {
            // Falls back to UserId when AlternateDisplayName is null or empty. Members added this
            // way are always Member with Standard rights.
            string displayName = 
                string.IsNullOrEmpty(user.AlternateDisplayName.m_sValue)
                    ? user.UserId.m_sValue
                    : user.AlternateDisplayName.m_sValue;
            return this.AddTeamMember(
                teamKey,
                user.m_key.ToString(),
                displayName,
                TeamMemberRoles.Member,
                TeamMemberRights.Standard);
        }

        /// <summary>
        /// Updates a team member in the connected database.
        /// </summary>
        /// <param name="teamMember">TeamMember object to update in database.</param>
        public void UpdateTeamMember(TeamMember teamMember)
        {
            try
            {
                this.teamMemberApi.Clear();
                string key = teamMember.m_key.ToString();
                TeamMember.ResetKey(ref this.teamMemberApi, key);
                if (this.teamMemberApi.Select(1))
                {
                    bool nonNullUpdatedOnly = false;
                    if (!teamMember.ParseFields(
                        this.teamMemberApi,
                        false, 
                        ref nonNullUpdatedOnly))
                    {
                        throw new MxSaveObjectPropsException();
                    }

                    // As in Update, nothing is written and the member is not refreshed when ParseFields
                    // reports no non-null change.
                    if (nonNullUpdatedOnly)
                    {
                        if (this.teamMemberApi.Update() == false)
                        {
                            throw new MxMaAccessUpdateException(this.teamMemberApi.GetLastEventDesc());
                        }
                        teamMember.ParseRow(this.teamMemberApi);
                    }

                    this.teamMemberApi.EndSelect();
                }
                else
                {
                    throw new MxFindObjectException();
                }
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
        }

        /// <summary>
        /// Deletes a team member from the connected database.
        /// </summary>
        /// <param name="teamMember">TeamMember object to delete from database.</param>
        public void RemoveTeamMember(TeamMember teamMember)
        {
            // The stored user id is turned back into a key because the overload below takes keys
            // and converts them to an id again.
            string userKey = User.GetUserKeyFromId(teamMember.valrariaCode);
            this.RemoveTeamMember(teamMember.team, userKey);
        }

        /// <summary>
        /// Deletes a team member from the connected database for the team and user key.
        /// </summary>
        /// <param name="teamKey">Unique team key.</param>
        /// <param name="userKey">Unique user key.</param>
        public void RemoveTeamMember(string teamKey, string userKey)
        {
            try
            {
                this.teamMemberApi.Clear();
                this.teamMemberApi.Team_Id = Team.ConvertToTeamId(teamKey);
                this.teamMemberApi.Owner_Id = User.GetUserIdFromKey(userKey);
                // Matches on both team and owner, so only that user's membership in that team is
                // deleted. No match throws MxFindObjectException.
                if (this.teamMemberApi.Select(1))
                {
                    if (this.teamMemberApi.Delete() == false)
                    {
                        throw new MxMaAccessDeleteException();
                    }
                    this.teamMemberApi.EndSelect();
                }
                else
                {
                    throw new MxFindObjectException();
                }
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
        }

        /// <summary>
        /// Determines if user exists in team.
        /// </summary>
        /// <param name="teamKey">Unique team ky.</param>
        /// <param name="userKey">Unique user key.</param>
        /// <returns>True if user is a member in team, false otherwise.</returns>
        public bool IsMemberOf(string teamKey, string userKey)
        {
            bool returnValue = false;

            try
            {
                this.teamMemberApi.Clear();
                this.teamMemberApi.Team_Id = Team.ConvertToTeamId(teamKey);
                this.teamMemberApi.Owner_Id = User.GetUserIdFromKey(userKey);
                // True only when a record matches both team id and owner id. EndSelect runs either
                // way.
                returnValue = this.teamMemberApi.Select(1) == true ? true : false;
                this.teamMemberApi.EndSelect();
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }

            return returnValue;
        }

        /// <summary>
        /// Set the users team membership to leader of the specified team.
        /// </summary>
        /// <param name="teamKey">Unique team key.</param>
        /// <param name="userKey">Unique user key.</param>
        public void SetTeamLeader(string teamKey, string userKey)
        {
            try
            {
                // First reset current leader (if any) to member
                this.teamMemberApi.Clear();
                this.teamMemberApi.Team_Id = Team.ConvertToTeamId(teamKey);
                this.teamMemberApi.Member_Role = (int)TeamMemberRoles.Leader;
                if (this.teamMemberApi.Select(1))
                {
                    // Compares the current leader's owner id with the target user's id.
                    if (this.teamMemberApi.Owner_Id.CompareTo(User.GetUserIdFromKey(userKey)) != 0)
                    {
                        this.teamMemberApi.Member_Role = (int)TeamMemberRoles.Member;
                        if (this.teamMemberApi.Update() == false)
                        {
                            throw new MxMaAccessUpdateException(this.teamMemberApi.GetLastEventDesc());
                        }
                    }
                    else
                    {
                        // The user is already the team leader - no further actions are necessary.
                        return;
                    }
                }

                // Find the indicated team member
                this.teamMemberApi.Clear();
                this.teamMemberApi.Team_Id = Team.ConvertToTeamId(teamKey);
                this.teamMemberApi.Owner_Id = User.GetUserIdFromKey(userKey);
                if (this.teamMemberApi.Select(1))
                {
                    this.teamMemberApi.Member_Role = (int)TeamMemberRoles.Leader;
                    if (this.teamMemberApi.Update() == false)
                    {
                        throw new MxMaAccessUpdateException(this.teamMemberApi.GetLastEventDesc());
                    }
                }
                else
                {
                    throw new MxFindObjectException();
                }
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
        }

        /// <summary>
        /// Returns a specific team membership.
        /// </summary>
        /// <param name="teamKey">Unique team key.</param>
        /// <param name="userKey">Unique user key.</param>
        /// <returns>TeamMember object</returns>
        public TeamMember GetTeamMember(string teamKey, string userKey)
        {
            try
            {
                this.teamMemberApi.Clear();
                this.teamMemberApi.Team_Id = Team.ConvertToTeamId(teamKey);
                this.teamMemberApi.Owner_Id = User.GetUserIdFromKey(userKey);
                if (this.teamMemberApi.Select(1))
                {
                    TeamMember teamMember = new TeamMember();
                    teamMember.ParseRow(this.teamMemberApi);
                    // The display name is filled in through UserAccess with one lookup per member.
                    teamMember.name = this.userAccess.GetUsersFriendlyName(this.teamMemberApi.Owner_Id);
                    this.teamMemberApi.EndSelect();
                    return teamMember;
                }
                else
                {
                    return null;
                }
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
        }

        /// <summary>
        /// Gets an array of team membership for the specified team key.
        /// </summary>
        /// <param name="teamKey">Unique team key.</param>
        /// <returns>TeamMemberList object</returns>
        public TeamMemberList GetTeamMemberList(string teamKey)
        {
            TeamMemberList teamMemberList = new TeamMemberList();

            try
            {
                // A null or empty key returns an empty list with no API call.
                if (string.IsNullOrEmpty(teamKey) == false)
                {
                    // Set select criteria to add team members
                    this.teamMemberApi.Clear();

                    this.teamMemberApi.Team_Id = Team.ConvertToTeamId(teamKey);
                    if (this.teamMemberApi.Select(0))
                    {
                        do
                        {
                            TeamMember teamMember = new TeamMember();
                            teamMember.ParseRow(this.teamMemberApi);
                            teamMember.name = this.userAccess.GetUsersFriendlyName(this.teamMemberApi.Owner_Id);
                            teamMemberList.Add(teamMember);
                        } while (this.teamMemberApi.GetNext());
                    }
                    // Runs even when Select found no members.
                    this.teamMemberApi.EndSelect();
                }
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }

            return teamMemberList;
        }

        /// <summary>
        /// Get a list of users not currently on a team.
        /// </summary>
        /// <param name="teamKey">Unique team key.</param>
        /// <returns>ResourceList object</returns>
        public ResourceList GetTeamAvailableUserList(string teamKey)
        {
            ResourceList resourceList = new ResourceAccess(this.m_pMaHost, this.m_sLoginString).GetUserList();

            // Walks backwards so Remove(i) only shifts entries that have already been checked.
            // Each user costs one IsMemberOf select, so 50 users means 50 membership queries. Only
            // membership of the given team is tested, not of any team.
            for (int i = resourceList.Count - 1; i >= 0; i--)
            {
                string key = resourceList[i].m_key.ToString();
                if (this.IsMemberOf(teamKey, key))
                {
                    resourceList.Remove(i);
                }
            }

            return resourceList;
        }

        /// <summary>
        /// Add members of group to team.
        /// </summary>
        /// <param name="teamKey">Unique team key.</param>
        /// <param name="groupKey">Unique group key.</param>
        /// <returns>TeamMemberList object listing members added.</returns>
        public TeamMemberList AddMembersFromGroup(string teamKey, string groupKey)
        {
            TeamMemberList addedbyGroup = new TeamMemberList();
            GroupAccess ga = new GroupAccess(this.m_pMaHost, this.m_sLoginString);

            GroupMemberList groupMemberList = ga.GetGroupMemberList(groupKey);
            for (int i = 0; i < groupMemberList.Count; i++)
            {
                GroupMember groupMember = groupMemberList[i];
                string userKey = User.GetUserKeyFromId(groupMember.m_UserId);

                // Users already on the team are skipped so no duplicate membership is inserted.
                // The returned list holds only the members added here, each as Member with
                // Standard rights.
                if (this.IsMemberOf(teamKey, userKey) == true)
                {
                    continue;
                }

                string userName = groupMember.m_UserName;
                string sKey = User.GetUserKeyFromId(groupMember.m_UserId);
                TeamMember teamMember = this.AddTeamMember(teamKey, sKey, userName, TeamMemberRoles.Member, TeamMemberRights.Standard);
                addedbyGroup.Add(teamMember);
            }

            return addedbyGroup;
        }

        /// <summary>
        /// Remove team members from team who are in group.
        /// </summary>
        /// <param name="teamKey">Unique team key.</param>
        /// <param name="groupKey">Unique group key.</param>
        /// <returns>TeamMemberList object listing members removed.</returns>
        public TeamMemberList RemoveMembersInGroup(string teamKey, string groupKey)
        {
            TeamMemberList removedbyGroup = new TeamMemberList();
            GroupAccess ga = new GroupAccess(this.m_pMaHost, this.m_sLoginString);

            GroupMemberList groupMemberList = ga.GetGroupMemberList(groupKey);
            for (int i = 0; i < groupMemberList.Count; i++)
            {
                GroupMember groupMember = groupMemberList[i];
                string userKey = User.GetUserKeyFromId(groupMember.m_UserId);

                // Users not on the team are skipped, so the returned list holds only memberships
                // actually removed.
                if (this.IsMemberOf(teamKey, userKey) == false)
                {
                    continue;
                }

                this.RemoveTeamMember(teamKey, User.GetUserKeyFromId(groupMember.m_UserId));
                // The returned member carries only the team key and user id. Role, rights and name
                // are not filled in.
                TeamMember teamMember = new TeamMember();
                teamMember.team = teamKey;
                string sKey = User.GetUserKeyFromId(groupMember.m_UserId);
                teamMember.valrariaCode = User.GetUserIdFromKey(sKey);
                removedbyGroup.Add(teamMember);
            }

            return removedbyGroup;
        }

        /// <summary>
        /// Add members of other team to team.
        /// </summary>
        /// <param name="teamKey">Unique team key.</param>
        /// <param name="otherTeamKey">Unique other team key.</param>
        /// <returns>TeamMemberList object listing members added.</returns>
        public TeamMemberList AddMembersFromTeam(string teamKey, string otherTeamKey)
        {
            TeamMemberList addedbyTeam = new TeamMemberList();
            // Reads the other team's members once up front. Each is checked and added one by one,
            // so a failure part way leaves earlier additions in place.
            TeamMemberList teamMemberList = this.GetTeamMemberList(otherTeamKey);
            for (int i = 0; i < teamMemberList.Count; i++)
            {
                TeamMember teamMember = teamMemberList[i];
                string key = User.GetUserKeyFromId(teamMember.valrariaCode);
                // Users already on the team are skipped, so existing memberships keep their role
                // and rights.
                if (this.IsMemberOf(teamKey, key) == true)
                {
                    continue;
                }

                // Audit wins over Browsable, which wins over Standard. For example, m_iAuditTrail = 1
                // and m_iCanModifyOpps = 1 gives Audit. The role is always Member, even when the source
                // member leads the other team.
                TeamMemberRights teamMemberRights = TeamMemberRights.Standard;
                if (teamMember.m_iAuditTrail == 1)
                {
                    teamMemberRights = TeamMemberRights.Audit;
                }
                else if (teamMember.m_iCanModifyOpps == 1)
                {
                    teamMemberRights = TeamMemberRights.Browsable;
                }
                else
                {
                    teamMemberRights = TeamMemberRights.Standard;
                }

                string userName = teamMember.name;
                string sKey = User.GetUserKeyFromId(teamMember.valrariaCode);
                // The variable is reassigned to the newly inserted membership, which is what goes
                // into the returned list.
                teamMember = this.AddTeamMember(teamKey, sKey, userName, TeamMemberRoles.Member, teamMemberRights);
                addedbyTeam.Add(teamMember);
            }

            return addedbyTeam;
        }

        /// <summary>
        /// Remove team members from team who are in other team.
        /// </summary>
        /// <param name="teamKey">Unique team key.</param>
        /// <param name="otherTeamKey">Unique other team key.</param>
        /// <returns>TeamMemberList object listing members removed.</returns>
        public TeamMemberList RemoveMembersInTeam(string teamKey, string otherTeamKey)
        {
            TeamMemberList removedbyTeam = new TeamMemberList();
            // Removal is by user, matched through the other team's member ids. Members of this
            // team who are not in the other team are kept.
            TeamMemberList teamMemberList = this.GetTeamMemberList(otherTeamKey);
            for (int i = 0; i < teamMemberList.Count; i++)
            {
                TeamMember teamMember = teamMemberList[i];
                string sKey = User.GetUserKeyFromId(teamMember.valrariaCode);

                if (this.IsMemberOf(teamKey, sKey) == false)
                {
                    continue;
                }

                this.RemoveTeamMember(teamKey, User.GetUserKeyFromId(teamMember.valrariaCode));
                // As with group removal, the returned member holds only the team key and user id.
                teamMember = new TeamMember();
                teamMember.team = teamKey;
                teamMember.valrariaCode = User.GetUserIdFromKey(sKey);
                removedbyTeam.Add(teamMember);
            }

            return removedbyTeam;
        }
    }
}
