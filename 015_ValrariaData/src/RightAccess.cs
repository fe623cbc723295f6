/*
 * Reads and writes per-owner security rights through a single COM rights-table object that the
 * constructor creates and Dispose releases. Most table operations run the same cursor sequence on
 * that shared object: Clear, set key fields through a right's WriteMaHeader or through Owner_Id,
 * Select, then Insert, Update, Delete or a GetNext loop, and finally EndSelect. Reading turns
 * table rows into typed rights (permissions, privileges, roles, printing), and several row codes
 * expand into many entries that share one row but differ in code. GetCompoundUserRightList packs a
 * user's rights into a 50-mask byte buffer, sends it with group ids to EstimateEffectiveRightsEx,
 * and unpacks the reply through the same slot layout. Methods that work on rows catch COMException
 * and rethrow it as this layer's exception types.
 */
using System;
using System.Runtime.InteropServices;

namespace Valraria.Data
{
    /// <summary>
    ///     Data layer access object to manipulate the rights table.
    /// </summary>
    public partial class RightAccess : MxAbAccess
    {
        /// <summary>
        /// The one table cursor behind every row operation in this class. Each public method starts
        /// with Clear and then sets its own key fields and selection on it, so its field and
        /// selection state belongs to whichever call is running, and two calls interleaved on one
        /// instance would overwrite each other's keys. It is set once in the constructor and handed
        /// to ReleaseRightsTable on disposal.
        /// </summary>
        private BridaTix.IRightsTbl m_rightsTable;

        /// <summary>
        ///     Initializes a new instance of the <see cref="RightAccess" /> class.
        ///     @param maHost Valraria host instance from SCP layer.
        ///     @param loginString Valraria login connection string.
        /// </summary>
        public RightAccess(BridaTix.IMaHost maHost, string loginString)
        {
            // Stays false until both initialization steps return, so the finally block below can
            // tell a completed construction from one that is leaving through an exception. An
            // exception thrown by InitAbFields or CreateObject still reaches the caller after the
            // cleanup runs.
            var succeeded = false;

            try
            {
                // maHost is passed by ref, so CreateObject on the next line runs on whatever host
                // reference InitAbFields leaves in the variable, not necessarily the one the
                // caller passed. The rights table is created with the same loginString used to
                // initialize the base fields.
                InitAbFields(ref maHost, loginString);
                m_rightsTable = maHost.CreateObject(ar.coe(57289), loginString) as BridaTix.IRightsTbl;

                succeeded = true;
            }
            finally
            {
                // Calls the base class Dispose directly rather than this class's override, so on a
                // failed construction only the base's resources are cleaned up and
                // ReleaseRightsTable is not invoked. Without this the half-built object would be
                // unreachable with its base resources still held, since the caller never receives
                // a reference it could dispose.
                if (!succeeded) base.Dispose(true);
            }
        }

        /// <summary>
        /// Called only from the Dispose override when managed resources are released; it hands the
        /// table to MxAccess.ReleaseComObject. After it runs, no method of this class may use
        /// m_rightsTable again.
        /// </summary>
        private void ReleaseRightsTable()
        {
            MxAccess.ReleaseComObject(m_rightsTable);
        }

        /// <summary>
        ///     Inserts the specified Atoll right.
        /// </summary>
        /// <param name="ownerKey">The owner key (user login name).</param>
        /// <param name="right">The right.</param>
        /// <exception cref="MxMaAccessUpdateException">Raised when there is a MaAccess specific error during database update.</exception>
        /// <exception cref="MxMaAccessInsertException">Raised when there is a MaAccess specific error during insertion.</exception>
        /// <exception cref="MxSaveObjectPropsException">Raised when there is a MaAccess specific error during saving of object properties.</exception>
        /// <exception cref="MxMaAccessComException">Raised when a COM exception has been thrown.</exception>

        public void Insert(string ownerKey, Right right)
        {
            // Creates the right's row, or overwrites it when one already exists for the same owner
            // and right. The steps are: clear the cursor, write the right's header for ownerKey,
            // probe with Select(1), let the right push its values through UpdateSecurity, then
            // call Update or Insert depending on the probe. Unlike the Update method, an existing
            // row is written here whether or not bChanged reports a change.
            try
            {
                // Clears field values left on the shared cursor by an earlier call, so that only
                // the keys written next take part in the Select.
                m_rightsTable.Clear();
                bool bRowExists = false;
                bool bChanged = false;

                // The header is written before Select because Select(1) looks up the row from
                // whatever key fields are on the table at this point; without it the probe would
                // run on the fields Clear left behind.
                right.WriteMaHeader(ref m_rightsTable, ownerKey);

                // A true result marks the existing-row case, in which Update later writes to the
                // selected row; false sends the method down the Insert path.
                if (m_rightsTable.Select(1))
                {
                    bRowExists = true;
                }
                else
                {
                    bRowExists = false;
                    // The header is written a second time before the new row is filled, so the key
                    // fields Insert uses are set by the right again, whatever state the
                    // unsuccessful Select left on the table.
                    right.WriteMaHeader(ref m_rightsTable, ownerKey);
                }

                bool saved;

                // UpdateSecurity is passed true here in both the new-row and existing-row cases,
                // while the Update method passes false when the row already exists. A false return
                // stops the method with MxSaveObjectPropsException before any Update or Insert
                // call.
                if (right.UpdateSecurity(m_rightsTable, ownerKey, true, ref bChanged))
                {
                    // The probe result chooses the write call: Update for an existing row, Insert
                    // for a new one. The same flag later chooses which exception describes a
                    // failed write.
                    if (bRowExists)
                    {
                        saved = m_rightsTable.Update();
                    }
                    else
                    {
                        saved = m_rightsTable.Insert();
                    }

                    if (saved)
                    {
                        // Reset receives the table only after a successful write; on failure the
                        // right object is not given the table and an exception is raised instead.
                        right.Reset(m_rightsTable);
                    }
                    else
                    {
                        // The failure message comes from GetLastEventDesc on the table, read right
                        // after the failed write. With bRowExists true and Update returning false,
                        // MxMaAccessUpdateException is thrown and the insert-exception line is
                        // never reached; with bRowExists false, MxMaAccessInsertException is
                        // thrown instead.
                        if (bRowExists) throw new MxMaAccessUpdateException(m_rightsTable.GetLastEventDesc());
                        throw new MxMaAccessInsertException(m_rightsTable.GetLastEventDesc());
                    }
                }
                else
                    throw new MxSaveObjectPropsException();

                // Closes the selection that the Select(1) probe opened, once the row is written
                // and Reset has run.
                m_rightsTable.EndSelect();
            }
            catch (COMException xc)
            {
                // Only COMException is converted here; the MxMaAccess and MxSaveObjectProps
                // exceptions thrown inside the try pass through unchanged. ToString keeps the COM
                // exception's type, message and stack trace in the text of the new exception.
                throw new MxMaAccessComException(xc.ToString());
            }
        }

        /// <summary>
        ///     Updates the specified Atoll right.
        /// </summary>
        /// <param name="ownerKey">The owner key (user login name).</param>
        /// <param name="right">The right.</param>
        /// <exception cref="MxMaAccessUpdateException">Raised when there is a MaAccess specific error during database update.</exception>
        /// <exception cref="MxMaAccessInsertException">Raised when there is a MaAccess specific error during insertion.</exception>
        /// <exception cref="MxMaAccessComException">Raised when a COM exception has been thrown.</exception>

        public void Update(string ownerKey, Right right)
        {
            // Writes the right's current values for ownerKey, inserting the row when none exists.
            // For an existing row, UpdateSecurity runs with false and reports through bChanged
            // whether any value differs. For a missing row the method follows Insert's new-row
            // path. saved starts true so that an unchanged existing row passes the later check
            // without any write.
            try
            {
                // Same reset of the shared cursor as in Insert, so keys from a previous call
                // cannot take part in this lookup.
                m_rightsTable.Clear();
                right.WriteMaHeader(ref m_rightsTable, ownerKey);
                bool saved = true;
                bool bChanged = false;

                // For an existing row, Update is called only when bChanged shows a property actually
                // changed, so an unchanged right costs no write.
                if (m_rightsTable.Select(1))
                {
                    // bChanged, passed by ref and starting false, is the only output used on this
                    // path to decide whether a write follows.
                    right.UpdateSecurity(m_rightsTable, ownerKey, false, ref bChanged);

                    if (bChanged)
                    {
                        saved = m_rightsTable.Update();

                        if (!saved)
                            throw new MxMaAccessUpdateException(m_rightsTable.GetLastEventDesc());
                    }
                }
                else
                {
                    // As in Insert, the header is rewritten after the unsuccessful Select so the
                    // new row starts from the right's own key fields.
                    right.WriteMaHeader(ref m_rightsTable, ownerKey);
                    right.UpdateSecurity(m_rightsTable, ownerKey, true, ref bChanged);
                    // saved here holds the Insert result, which the check after the if/else turns
                    // into MxMaAccessInsertException on failure.
                    saved = m_rightsTable.Insert();
                }

                // Only the insert path can reach this with saved false: a failed Update on the
                // existing-row path has already thrown MxMaAccessUpdateException, and an unchanged
                // row leaves saved at its initial true.
                if (!saved) throw new MxMaAccessInsertException(m_rightsTable.GetLastEventDesc());

                // Reset and EndSelect run for all three outcomes that get here: unchanged existing
                // row, updated row and inserted row.
                right.Reset(m_rightsTable);
                m_rightsTable.EndSelect();
            }
            catch (COMException xc)
            {
                throw new MxMaAccessComException(xc.ToString());
            }
        }

        /// <summary>
        ///     Deletes the specified Atoll right by owner and right keys.
        /// </summary>
        /// <param name="ownerKey">The owner key (user login name).</param>
        /// <param name="rightKey">The right key.</param>
        /// <exception cref="MxMaAccessDeleteException">Raised when there is a MaAccess specific error during database deletion.</exception>
        /// <exception cref="MxMaAccessComException">Raised when a COM exception has been thrown.</exception>

        public void Delete(string ownerKey, string rightKey)
        {
            // Removes at most one row, the one matching ownerKey and rightKey. A missing row is
            // not an error: Select(1) returns false, nothing is deleted, and EndSelect still runs.
            // A Delete call that returns false raises MxMaAccessDeleteException, which carries no
            // table description and is not converted by the COM catch.
            try
            {
                m_rightsTable.Clear();
                // The static WriteMaHeader overload takes the right key as a string, so deletion
                // works without constructing a Right object.
                Right.WriteMaHeader(ref m_rightsTable, ownerKey, rightKey);

                if (m_rightsTable.Select(1))
                {
                    if (!m_rightsTable.Delete()) throw new MxMaAccessDeleteException();
                }

                m_rightsTable.EndSelect();
            }
            catch (COMException xc)
            {
                throw new MxMaAccessComException(xc.ToString());
            }
        }

        /// <summary>
        ///     Deletes the specified Atoll right by owner key and right value.
        /// </summary>
        /// <param name="ownerKey">The owner key (user login name).</param>
        /// <param name="right">The right method reference.</param>

        public void Delete(string ownerKey, Right right)
        {
            // Deletes by the right's own key, converted with ToString, through the string overload
            // above; it therefore throws the same exceptions and treats a missing row the same
            // way.
            Delete(ownerKey, right.m_key.ToString());
        }

        /// <summary>
        /// Loads every row selected for the owner and turns each into one or more typed right
        /// objects, keeping only those the rightListType filter allows. RT_USER accepts every kind;
        /// RT_ROLE, RT_PRINTING, RT_PRIVILEGE and RT_PERMISSION each accept one kind. The row's
        /// Right_Code chooses the kind by comparison with fixed code values. Entries are added in
        /// row order, and within an expanded row in the fixed order written below.
        /// </summary>
        private RightList LoadRightList(string masterId, Right.Types rightListType)
        {
            try
            {
                m_rightsTable.Clear();

                // With masterId null or empty, Owner_Id is left as Clear leaves it and Select(0)
                // runs with no owner filter set by this method. Otherwise the key is turned into
                // an id through User.GetUserIdFromKey before the select.
                if (!(masterId == null))
                    if (masterId.Length != 0)
                        m_rightsTable.Owner_Id = User.GetUserIdFromKey(masterId);

                RightList rightlist = new RightList();

                // If Select(0) returns false, the loop and EndSelect are skipped and the new empty
                // list is returned.
                if (m_rightsTable.Select(0))
                {
                    // A do-while over the selection: the current row is handled first and GetNext
                    // at the end of the body decides whether another row follows, so the row
                    // Select(0) lands on is processed before GetNext is first called.
                    while (true)
                    {
                        // CompareTo returning 0 means an exact match with the fixed code value;
                        // rows matching here are expanded into role entries.
                        if (m_rightsTable.Right_Code.CompareTo(ar.coe(55818)) == 0)
                        {
                            if ((rightListType == Right.Types.RT_USER) || (rightListType == Right.Types.RT_ROLE))
                            {
                                SecurityRole role = null;

                                // One role row becomes six SecurityRole entries. Each is a fresh
                                // object given the same row through Reset, then its m_RightCode is
                                // overwritten with a different role code and updateKeyFromRight is
                                // called so the key follows that code. The code is set after
                                // Reset, so the value each entry ends with is the one assigned
                                // here, whatever Reset put in m_RightCode.
                                role = new SecurityRole();
                                role.Reset(m_rightsTable);
                                role.m_RightCode = (int)RightCodeUserRoles.aettUser;
                                role.updateKeyFromRight();
                                rightlist.Add(role);
                                role = new SecurityRole();
                                role.Reset(m_rightsTable);
                                role.m_RightCode = (int)RightCodeUserRoles.aettGroupAdministrator;
                                role.updateKeyFromRight();
                                rightlist.Add(role);
                                role = new SecurityRole();
                                role.Reset(m_rightsTable);
                                role.m_RightCode = (int)RightCodeUserRoles.aettLimitedAdministrator;
                                role.updateKeyFromRight();
                                rightlist.Add(role);
                                role = new SecurityRole();
                                role.Reset(m_rightsTable);
                                role.m_RightCode = (int)RightCodeUserRoles.aettSystemAdministrator;
                                role.updateKeyFromRight();
                                rightlist.Add(role);
                                role = new SecurityRole();
                                role.Reset(m_rightsTable);
                                role.m_RightCode = (int)RightCodeUserRoles.aettLimitedUser;
                                role.updateKeyFromRight();
                                rightlist.Add(role);
                                role = new SecurityRole();
                                role.Reset(m_rightsTable);
                                role.m_RightCode = (int)RightCodeUserRoles.aettWebUser;
                                role.updateKeyFromRight();
                                rightlist.Add(role);
                            }
                        }
                        else if (m_rightsTable.Right_Code.CompareTo(ar.coe(55941)) == 0)
                        {
                            // A printing row yields seven SecurityPrinting entries built the same
                            // way as the roles: Reset from the row, then a distinct printing code
                            // and a key update. RT_USER and RT_PRINTING both accept them.
                            if ((rightListType == Right.Types.RT_USER) || (rightListType == Right.Types.RT_PRINTING))
                            {
                                SecurityPrinting printing = null;

                                printing = new SecurityPrinting();
                                printing.Reset(m_rightsTable);
                                printing.m_RightCode = (int)RightCodePrintings.aetpByLabel;
                                printing.updateKeyFromRight();
                                rightlist.Add(printing);
                                printing = new SecurityPrinting();
                                printing.Reset(m_rightsTable);
                                printing.m_RightCode = (int)RightCodePrintings.aetpByReport;
                                printing.updateKeyFromRight();
                                rightlist.Add(printing);
                                printing = new SecurityPrinting();
                                printing.Reset(m_rightsTable);
                                printing.m_RightCode = (int)RightCodePrintings.aetpCreateModifyPrintOptions;
                                printing.updateKeyFromRight();
                                rightlist.Add(printing);
                                printing = new SecurityPrinting();
                                printing.Reset(m_rightsTable);
                                printing.m_RightCode = (int)RightCodePrintings.aetpRemoveExistingPrintOptions;
                                printing.updateKeyFromRight();
                                rightlist.Add(printing);
                                printing = new SecurityPrinting();
                                printing.Reset(m_rightsTable);
                                printing.m_RightCode = (int)RightCodePrintings.aetpMergeModule;
                                printing.updateKeyFromRight();
                                rightlist.Add(printing);
                                printing = new SecurityPrinting();
                                printing.Reset(m_rightsTable);
                                printing.m_RightCode = (int)RightCodePrintings.aetpDesignerModule;
                                printing.updateKeyFromRight();
                                rightlist.Add(printing);
                                printing = new SecurityPrinting();
                                printing.Reset(m_rightsTable);
                                printing.m_RightCode = (int)RightCodePrintings.aetpReportsModule;
                                printing.updateKeyFromRight();
                                rightlist.Add(printing);
                            }
                        }
                        else if (m_rightsTable.Right_Code.CompareTo(ar.coe(55682)) == 0)
                        {
                            // This privilege row expands into sixteen SecurityPrivilege entries,
                            // one per listed code. The password-policy privilege is not among
                            // them; it comes from a separate row code in the next branch, so a
                            // list holds all seventeen privilege entries only when both rows are
                            // selected.
                            if ((rightListType == Right.Types.RT_PRIVILEGE) || (rightListType == Right.Types.RT_USER))
                            {
                                SecurityPrivilege privilege = null;

                                privilege = new SecurityPrivilege();
                                privilege.Reset(m_rightsTable);
                                privilege.m_RightCode = (int)RightCodePrivileges.aeprInstallUpgradeAlarms;
                                privilege.updateKeyFromRight();
                                rightlist.Add(privilege);
                                privilege = new SecurityPrivilege();
                                privilege.Reset(m_rightsTable);
                                privilege.m_RightCode = (int)RightCodePrivileges.aeprRunSCP;
                                privilege.updateKeyFromRight();
                                rightlist.Add(privilege);
                                privilege = new SecurityPrivilege();
                                privilege.Reset(m_rightsTable);
                                privilege.m_RightCode = (int)RightCodePrivileges.aeprModifyAnotherUsersPreferences;
                                privilege.updateKeyFromRight();
                                rightlist.Add(privilege);
                                privilege = new SecurityPrivilege();
                                privilege.Reset(m_rightsTable);
                                privilege.m_RightCode = (int)RightCodePrivileges.aeprModifyGroupLeaderList;
                                privilege.updateKeyFromRight();
                                rightlist.Add(privilege);
                                privilege = new SecurityPrivilege();
                                privilege.Reset(m_rightsTable);
                                privilege.m_RightCode = (int)RightCodePrivileges.aeprModifyPublicGroups;
                                privilege.updateKeyFromRight();
                                rightlist.Add(privilege);
                                privilege = new SecurityPrivilege();
                                privilege.Reset(m_rightsTable);
                                privilege.m_RightCode = (int)RightCodePrivileges.aeprModifyAnotherUsersRights;
                                privilege.updateKeyFromRight();
                                rightlist.Add(privilege);
                                privilege = new SecurityPrivilege();
                                privilege.Reset(m_rightsTable);
                                privilege.m_RightCode = (int)RightCodePrivileges.aeprViewArchive;
                                privilege.updateKeyFromRight();
                                rightlist.Add(privilege);
                                privilege = new SecurityPrivilege();
                                privilege.Reset(m_rightsTable);
                                privilege.m_RightCode = (int)RightCodePrivileges.aeprViewAlarms;
                                privilege.updateKeyFromRight();
                                rightlist.Add(privilege);
                                privilege = new SecurityPrivilege();
                                privilege.Reset(m_rightsTable);
                                privilege.m_RightCode = (int)RightCodePrivileges.aeprCreateCampaignOffer;
                                privilege.updateKeyFromRight();
                                rightlist.Add(privilege);
                                privilege = new SecurityPrivilege();
                                privilege.Reset(m_rightsTable);
                                privilege.m_RightCode = (int)RightCodePrivileges.aeprModifyCompanies;
                                privilege.updateKeyFromRight();
                                rightlist.Add(privilege);
                                privilege = new SecurityPrivilege();
                                privilege.Reset(m_rightsTable);
                                privilege.m_RightCode = (int)RightCodePrivileges.aeprMembershipAccess;
                                privilege.updateKeyFromRight();
                                rightlist.Add(privilege);
                                privilege = new SecurityPrivilege();
                                privilege.Reset(m_rightsTable);
                                privilege.m_RightCode = (int)RightCodePrivileges.aeprFollowDendriteProcess;
                                privilege.updateKeyFromRight();
                                rightlist.Add(privilege);
                                privilege = new SecurityPrivilege();
                                privilege.Reset(m_rightsTable);
                                privilege.m_RightCode = (int)RightCodePrivileges.aeprViewGroupCalendars;
                                privilege.updateKeyFromRight();
                                rightlist.Add(privilege);
                                privilege = new SecurityPrivilege();
                                privilege.Reset(m_rightsTable);
                                privilege.m_RightCode = (int)RightCodePrivileges.aeprArchive;
                                privilege.updateKeyFromRight();
                                rightlist.Add(privilege);
                                privilege = new SecurityPrivilege();
                                privilege.Reset(m_rightsTable);
                                privilege.m_RightCode = (int)RightCodePrivileges.aeprCreateEditGroupCalendars;
                                privilege.updateKeyFromRight();
                                rightlist.Add(privilege);
                                privilege = new SecurityPrivilege();
                                privilege.Reset(m_rightsTable);
                                privilege.m_RightCode = (int)RightCodePrivileges.aeprChooseLanguage;
                                privilege.updateKeyFromRight();
                                rightlist.Add(privilege);
                            }
                        }
                        else if (m_rightsTable.Right_Code.CompareTo(ar.coe(55697)) == 0)
                        {
                            // The second privilege row code yields a single entry, the
                            // password-policy privilege, under the same type filter as the branch
                            // above.
                            if ((rightListType == Right.Types.RT_PRIVILEGE) || (rightListType == Right.Types.RT_USER))
                            {
                                SecurityPrivilege privilege = null;

                                privilege = new SecurityPrivilege();
                                privilege.Reset(m_rightsTable);
                                privilege.m_RightCode = (int)RightCodePrivileges.aeprPasswordPolicy;
                                privilege.updateKeyFromRight();
                                rightlist.Add(privilege);
                            }
                        }
                        else if (m_rightsTable.Right_Code.CompareTo(ar.coe(57299)) != 0)
                            if ((rightListType == Right.Types.RT_PERMISSION) || (rightListType == Right.Types.RT_USER))
                            {
                                // Any row code other than the four above becomes one
                                // SecurityPermissions entry, except rows equal to the code
                                // compared just above, which are skipped for every list type. Here
                                // the code is not overwritten: SetMethod receives the row's
                                // Right_Code itself after Reset.
                                SecurityPermissions permission = new SecurityPermissions();

                                permission.Reset(m_rightsTable);
                                permission.SetMethod(m_rightsTable.Right_Code);
                                rightlist.Add(permission);
                            }

                        // GetNext returning false ends the loop, and EndSelect then closes the
                        // selection. Only COMException is converted in this method.
                        if (!m_rightsTable.GetNext()) break;
                    }

                    m_rightsTable.EndSelect();
                }

                // The list may be empty when nothing was selected or when every row was filtered
                // out or skipped.
                return rightlist;
            }
            catch (COMException xc)
            {
                throw new MxMaAccessComException(xc.ToString());
            }
        }

        /// <summary>
        ///     Gets the list of available Atoll rights by owner key with rights of all types loaded.
        ///     @param ownerKey The owner key (user login name).
        ///     @return Returns a right list instance.
        /// </summary>
        public RightList GetRightListByOwner(string ownerKey)
        {
            // RT_USER is the value that passes every branch of LoadRightList's filter, so this
            // list holds permissions, privileges, roles and printing rights together.
            return LoadRightList(ownerKey, Right.Types.RT_USER);
        }

        /// <summary>
        ///     Gets the list of available Atoll rights by owner key with permission rights type loaded.
        ///     @param ownerKey The owner key (user login name).
        ///     @return Returns a right list instance.
        /// </summary>
        public RightList GetSecurityPermissionListByOwner(string ownerKey)
        {
            // Only rows that fall to the permission branch are kept; role, printing and privilege
            // rows are read but add nothing.
            return LoadRightList(ownerKey, Right.Types.RT_PERMISSION);
        }

        /// <summary>
        ///     Gets the list of available Atoll rights by owner key with privilege rights type loaded.
        ///     @param ownerKey The owner key (user login name).
        ///     @return Returns a right list instance.
        /// </summary>
        public RightList GetSecurityPrivilegeListByOwner(string ownerKey)
        {
            return LoadRightList(ownerKey, Right.Types.RT_PRIVILEGE);
        }

        /// <summary>
        ///     Gets the list of available Atoll rights by owner key with user role rights type loaded.
        ///     @param ownerKey The owner key (user login name).
        ///     @return Returns a right list instance.
        /// </summary>
        public RightList GetSecurityRoleListByOwner(string ownerKey)
        {
            return LoadRightList(ownerKey, Right.Types.RT_ROLE);
        }

        /// <summary>
        ///     Gets the list of available Atoll rights by owner key with printing rights type loaded.
        ///     @param ownerKey The owner key (user login name).
        ///     @return Returns a right list instance.
        /// </summary>
        public RightList GetSecurityPrintingListByOwner(string ownerKey)
        {
            return LoadRightList(ownerKey, Right.Types.RT_PRINTING);
        }

        /// <summary>
        ///     Gets an Atoll privilege right instance given an owner key and a right code.
        ///     @param ownerKey The owner key (user login name).
        ///     @param rightCode The right code.
        ///     @return Returns a privilege right instance.
        /// </summary>

        public SecurityPrivilege GetRightPrivilege(string ownerKey, RightCodePrivileges rightCode)
        {
            // LoadRight builds a SecurityPrivilege for RT_PRIVILEGE, so this cast matches the
            // returned object. LoadRight inserts a row when none exists, so this lookup can write
            // to the table.
            return (SecurityPrivilege) LoadRight(ownerKey, Right.Types.RT_PRIVILEGE, (int) rightCode);
        }

        /// <summary>
        ///     Gets an Atoll permission right instance given an owner key and a right code.
        ///     @param ownerKey The owner key (user login name).
        ///     @param rightCode The right code.
        ///     @return Returns a permission right instance.
        /// </summary>

        public SecurityPermissions GetRightPermission(string ownerKey, RightCodePermissions rightCode)
        {
            // LoadRight builds SecurityPermissions for RT_PERMISSION and sets its code through the
            // RightCode property; as with the other single-right getters, a missing row is
            // inserted before the right is returned.
            return (SecurityPermissions) LoadRight(ownerKey, Right.Types.RT_PERMISSION, (int) rightCode);
        }

        /// <summary>
        ///     Gets an Atoll user role right instance given an owner key and a right code.
        ///     @param ownerKey The owner key (user login name).
        ///     @param rightCode The right code.
        ///     @return Returns a user role right instance.
        /// </summary>

        public SecurityRole GetRightUserRole(string ownerKey, RightCodeUserRoles rightCode)
        {
            // The role code becomes the right's code and, through getObjectName, the Right_Code
            // key of the lookup; the cast matches the SecurityRole that LoadRight creates for
            // RT_ROLE.
            return (SecurityRole) LoadRight(ownerKey, Right.Types.RT_ROLE, (int) rightCode);
        }

        /// <summary>
        ///     Gets an Atoll printing right instance given an owner key and a right code.
        ///     @param ownerKey The owner key (user login name).
        ///     @param rightCode The right code.
        ///     @return Returns a printing right instance.
        /// </summary>

        public SecurityPrinting GetRightPrinting(string ownerKey, RightCodePrintings rightCode)
        {
            // Same lookup-or-insert path for a printing right; COM failures reach the caller as
            // MxException from LoadRight.
            return (SecurityPrinting) LoadRight(ownerKey, Right.Types.RT_PRINTING, (int) rightCode);
        }

        /// <summary>
        ///     Clones a right list by owner key.
        ///     @param ownerKey The owner key (user login name).
        ///     @return Returns a right list instance.
        /// </summary>
        /// <returns></returns>
        public RightList CloneRightList(string ownerKey)
        {
            // With a non-empty ownerKey the owner's rights are read from the table through
            // GetRightListByOwner. Only a null or empty key builds the fixed default list below.
            if (!(ownerKey == null))
                if (ownerKey.Length != 0)
                    return GetRightListByOwner(ownerKey);

            // The default list is built without touching the table: each entry gets a code and
            // calls updateKeyFromRight, with no Reset, so every other value is whatever the
            // right's constructor sets. It holds 19 permissions, 17 privileges, 6 roles and 7
            // printing rights, 49 entries in that order.
            RightList rightlist = new RightList();
            SecurityPermissions item;
            SecurityPrivilege privilege;

            // Each permission entry repeats the same steps: a new object, its code,
            // updateKeyFromRight, then Add. The item variable is reassigned to a new object each
            // time, so no two entries share an instance.
            item = new SecurityPermissions();
            item.m_RightCode = (int)RightCodePermissions.aemTransaction;
            item.updateKeyFromRight();
            rightlist.Add(item);
            item = new SecurityPermissions();
            item.m_RightCode = (int)RightCodePermissions.aemContact;
            item.updateKeyFromRight();
            rightlist.Add(item);
            item = new SecurityPermissions();
            item.m_RightCode = (int)RightCodePermissions.aemCompany;
            item.updateKeyFromRight();
            rightlist.Add(item);
            item = new SecurityPermissions();
            item.m_RightCode = (int)RightCodePermissions.aemGroup;
            item.updateKeyFromRight();
            rightlist.Add(item);
            item = new SecurityPermissions();
            item.m_RightCode = (int)RightCodePermissions.aemPhoneCall;
            item.updateKeyFromRight();
            rightlist.Add(item);
            item = new SecurityPermissions();
            item.m_RightCode = (int)RightCodePermissions.aemUser;
            item.updateKeyFromRight();
            rightlist.Add(item);
            item = new SecurityPermissions();
            item.m_RightCode = (int)RightCodePermissions.aemFax;
            item.updateKeyFromRight();
            rightlist.Add(item);
            item = new SecurityPermissions();
            item.m_RightCode = (int)RightCodePermissions.aemEmail;
            item.updateKeyFromRight();
            rightlist.Add(item);
            item = new SecurityPermissions();
            item.m_RightCode = (int)RightCodePermissions.aemEmailTemplate;
            item.updateKeyFromRight();
            rightlist.Add(item);
            item = new SecurityPermissions();
            item.m_RightCode = (int)RightCodePermissions.aemProspect;
            item.updateKeyFromRight();
            rightlist.Add(item);
            item = new SecurityPermissions();
            item.m_RightCode = (int)RightCodePermissions.aemMail;
            item.updateKeyFromRight();
            rightlist.Add(item);
            item = new SecurityPermissions();
            item.m_RightCode = (int)RightCodePermissions.aemTransactionArchive;
            item.updateKeyFromRight();
            rightlist.Add(item);
            item = new SecurityPermissions();
            item.m_RightCode = (int)RightCodePermissions.aemContactArchive;
            item.updateKeyFromRight();
            rightlist.Add(item);
            item = new SecurityPermissions();
            item.m_RightCode = (int)RightCodePermissions.aemIncident;
            item.updateKeyFromRight();
            rightlist.Add(item);
            item = new SecurityPermissions();
            item.m_RightCode = (int)RightCodePermissions.aemExtendedField;
            item.updateKeyFromRight();
            rightlist.Add(item);
            item = new SecurityPermissions();
            item.m_RightCode = (int)RightCodePermissions.aemExtendedFieldOption;
            item.updateKeyFromRight();
            rightlist.Add(item);
            item = new SecurityPermissions();
            item.m_RightCode = (int)RightCodePermissions.aemMassMailer;
            item.updateKeyFromRight();
            rightlist.Add(item);
            item = new SecurityPermissions();
            item.m_RightCode = (int)RightCodePermissions.aemMailingProspect;
            item.updateKeyFromRight();
            rightlist.Add(item);
            item = new SecurityPermissions();
            item.m_RightCode = (int)RightCodePermissions.aemSnailMailer;
            item.updateKeyFromRight();
            rightlist.Add(item);

            // Privileges follow, with the password-policy privilege included in the same run even
            // though LoadRightList reads it from a separate row code.
            privilege = new SecurityPrivilege();
            privilege.m_RightCode = (int)RightCodePrivileges.aeprInstallUpgradeAlarms;
            privilege.updateKeyFromRight();
            rightlist.Add(privilege);
            privilege = new SecurityPrivilege();
            privilege.m_RightCode = (int)RightCodePrivileges.aeprRunSCP;
            privilege.updateKeyFromRight();
            rightlist.Add(privilege);
            privilege = new SecurityPrivilege();
            privilege.m_RightCode = (int)RightCodePrivileges.aeprModifyAnotherUsersPreferences;
            privilege.updateKeyFromRight();
            rightlist.Add(privilege);
            privilege = new SecurityPrivilege();
            privilege.m_RightCode = (int)RightCodePrivileges.aeprModifyGroupLeaderList;
            privilege.updateKeyFromRight();
            rightlist.Add(privilege);
            privilege = new SecurityPrivilege();
            privilege.m_RightCode = (int)RightCodePrivileges.aeprModifyPublicGroups;
            privilege.updateKeyFromRight();
            rightlist.Add(privilege);
            privilege = new SecurityPrivilege();
            privilege.m_RightCode = (int)RightCodePrivileges.aeprModifyAnotherUsersRights;
            privilege.updateKeyFromRight();
            rightlist.Add(privilege);
            privilege = new SecurityPrivilege();
            privilege.m_RightCode = (int)RightCodePrivileges.aeprViewArchive;
            privilege.updateKeyFromRight();
            rightlist.Add(privilege);
            privilege = new SecurityPrivilege();
            privilege.m_RightCode = (int)RightCodePrivileges.aeprViewAlarms;
            privilege.updateKeyFromRight();
            rightlist.Add(privilege);
            privilege = new SecurityPrivilege();
            privilege.m_RightCode = (int)RightCodePrivileges.aeprViewGroupCalendars;
            privilege.updateKeyFromRight();
            rightlist.Add(privilege);
            privilege = new SecurityPrivilege();
            privilege.m_RightCode = (int)RightCodePrivileges.aeprArchive;
            privilege.updateKeyFromRight();
            rightlist.Add(privilege);
            privilege = new SecurityPrivilege();
            privilege.m_RightCode = (int)RightCodePrivileges.aeprCreateEditGroupCalendars;
            privilege.updateKeyFromRight();
            rightlist.Add(privilege);
            privilege = new SecurityPrivilege();
            privilege.m_RightCode = (int)RightCodePrivileges.aeprPasswordPolicy;
            privilege.updateKeyFromRight();
            rightlist.Add(privilege);
            privilege = new SecurityPrivilege();
            privilege.m_RightCode = (int)RightCodePrivileges.aeprCreateCampaignOffer;
            privilege.updateKeyFromRight();
            rightlist.Add(privilege);
            privilege = new SecurityPrivilege();
            privilege.m_RightCode = (int)RightCodePrivileges.aeprModifyCompanies;
            privilege.updateKeyFromRight();
            rightlist.Add(privilege);
            privilege = new SecurityPrivilege();
            privilege.m_RightCode = (int)RightCodePrivileges.aeprMembershipAccess;
            privilege.updateKeyFromRight();
            rightlist.Add(privilege);
            privilege = new SecurityPrivilege();
            privilege.m_RightCode = (int)RightCodePrivileges.aeprFollowDendriteProcess;
            privilege.updateKeyFromRight();
            rightlist.Add(privilege);
            privilege = new SecurityPrivilege();
            privilege.m_RightCode = (int)RightCodePrivileges.aeprChooseLanguage;
            privilege.updateKeyFromRight();
            rightlist.Add(privilege);

            SecurityPrinting printing;
            // Roles and then printing rights close the list; the printing variable is declared
            // here and first assigned after the last role.
            SecurityRole role = new SecurityRole();

            role.m_RightCode = (int)RightCodeUserRoles.aettUser;
            role.updateKeyFromRight();
            rightlist.Add(role);
            role = new SecurityRole();
            role.m_RightCode = (int)RightCodeUserRoles.aettGroupAdministrator;
            role.updateKeyFromRight();
            rightlist.Add(role);
            role = new SecurityRole();
            role.m_RightCode = (int)RightCodeUserRoles.aettLimitedAdministrator;
            role.updateKeyFromRight();
            rightlist.Add(role);
            role = new SecurityRole();
            role.m_RightCode = (int)RightCodeUserRoles.aettSystemAdministrator;
            role.updateKeyFromRight();
            rightlist.Add(role);
            role = new SecurityRole();
            role.m_RightCode = (int)RightCodeUserRoles.aettLimitedUser;
            role.updateKeyFromRight();
            rightlist.Add(role);
            role = new SecurityRole();
            role.m_RightCode = (int)RightCodeUserRoles.aettWebUser;
            role.updateKeyFromRight();
            rightlist.Add(role);
            printing = new SecurityPrinting();
            printing.m_RightCode = (int)RightCodePrintings.aetpByLabel;
            printing.updateKeyFromRight();
            rightlist.Add(printing);
            printing = new SecurityPrinting();
            printing.m_RightCode = (int)RightCodePrintings.aetpByReport;
            printing.updateKeyFromRight();
            rightlist.Add(printing);
            printing = new SecurityPrinting();
            printing.m_RightCode = (int)RightCodePrintings.aetpCreateModifyPrintOptions;
            printing.updateKeyFromRight();
            rightlist.Add(printing);
            printing = new SecurityPrinting();
            printing.m_RightCode = (int)RightCodePrintings.aetpRemoveExistingPrintOptions;
            printing.updateKeyFromRight();
            rightlist.Add(printing);
            printing = new SecurityPrinting();
            printing.m_RightCode = (int)RightCodePrintings.aetpMergeModule;
            printing.updateKeyFromRight();
            rightlist.Add(printing);
            printing = new SecurityPrinting();
            printing.m_RightCode = (int)RightCodePrintings.aetpDesignerModule;
            printing.updateKeyFromRight();
            rightlist.Add(printing);
            printing = new SecurityPrinting();
            printing.m_RightCode = (int)RightCodePrintings.aetpReportsModule;
            printing.updateKeyFromRight();
            rightlist.Add(printing);

            return rightlist;
        }

        /// <summary>
        ///     Creates rights by owner.
        ///     @param ownerKey The owner key (user login name).
        ///     @param rightList The right list to create.
        /// </summary>
        /// <exception cref="MxMaAccessUpdateException">Raised when there is a MaAccess specific error during database update.</exception>
        /// <exception cref="MxMaAccessInsertException">Raised when there is a MaAccess specific error during insertion.</exception>
        /// <exception cref="MxMaAccessComException">Raised when a COM exception has been thrown.</exception>

        public void CreateRightsByOwner(string ownerKey, RightList rightList)
        {
            int index;

            // Inserts the rights one by one in list order; each call runs Insert's full
            // probe-and-write sequence. If one throws, the rights before it stay written and the
            // rest are not attempted. An empty list writes nothing.
            for (index = 0; index < rightList.Count; index++)
            {
                Right right = rightList[index];

                Insert(ownerKey, right);
            }
        }

        /// <summary>
        ///     Updates rights by owner.
        ///     @param ownerKey The owner key (user login name).
        ///     @param rightList The right list to update.
        /// </summary>
        /// <exception cref="MxMaAccessUpdateException">Raised when there is a MaAccess specific error during database update.</exception>
        /// <exception cref="MxMaAccessInsertException">Raised when there is a MaAccess specific error during insertion.</exception>
        /// <exception cref="MxMaAccessComException">Raised when a COM exception has been thrown.</exception>

        public void UpdateRightsByOwner(string ownerKey, RightList rightList)
        {
            int index;

            // Same loop shape with Update, so unchanged existing rows cost no write and missing
            // rows are inserted.
            for (index = 0; index < rightList.Count; index++)
            {
                Right right = rightList[index];

                Update(ownerKey, right);
            }
        }

        /// <summary>
        ///     Removes rights by owner.
        ///     @param ownerKey The owner key (user login name).
        /// </summary>
        /// <exception cref="MxMaAccessDeleteException">Raised when there is a MaAccess specific error during database deletion.</exception>
        /// <exception cref="MxMaAccessComException">Raised when a COM exception has been thrown.</exception>

        public void RemoveRightsByOwner(string ownerKey)
        {
            // Deletes every row selected for the owner. Each pass deletes the current row and then
            // moves on with GetNext; the loop ends when GetNext returns false. No selected rows
            // means no deletion and no EndSelect call. A Delete returning false throws
            // MxMaAccessDeleteException, which is not a COMException and so passes through the
            // catch unchanged.
            try
            {
                m_rightsTable.Clear();
                // Unlike LoadRightList, the owner id is always set here, so there is no path that
                // selects without an owner value from User.GetUserIdFromKey.
                m_rightsTable.Owner_Id = User.GetUserIdFromKey(ownerKey);

                if (m_rightsTable.Select(0))
                {
                    while (true)
                    {
                        if (!m_rightsTable.Delete()) throw new MxMaAccessDeleteException();

                        if (!m_rightsTable.GetNext()) break;
                    }

                    m_rightsTable.EndSelect();
                }
            }
            catch (COMException xc)
            {
                throw new MxMaAccessComException(xc.ToString());
            }
        }

        /// <summary>
        ///     Regenerates the effective rights of a specified Atoll user.
        ///     @param userKey The user key (user keyname).
        ///     @exception MxMaAccessUpdateException Raised when there is a MaAccess specific error
        ///     during database update.
        /// </summary>

        public void RebuildUserEffectiveRights(string userKey)
        {
            // Asks the table to rebuild the stored effective rights for one user, passing the
            // user's id and null as the second argument. A true result returns; false becomes
            // MxMaAccessUpdateException carrying GetLastEventDesc. Clear runs first so no earlier
            // keys sit on the shared cursor during the call.
            try
            {
                m_rightsTable.Clear();

                if (m_rightsTable.RebuildEffectiveRights(User.GetUserIdFromKey(userKey), null))
                    return;
                else
                    throw new MxMaAccessUpdateException(m_rightsTable.GetLastEventDesc());
            }
            catch (COMException xc)
            {
                throw new MxMaAccessComException(xc.ToString());
            }
        }

        /// <summary>
        /// Calls CreateUserRights for the owner's id with null as the second argument. Only a
        /// COMException changes the outcome here, rethrown as MxMaAccessComException; no result of
        /// the call is inspected. Being internal, it is reachable only from within this assembly.
        /// </summary>
        internal void TryResetAllRightsForUser(string ownerKey)
        {
            try
            {
                m_rightsTable.Clear();
                m_rightsTable.CreateUserRights(User.GetUserIdFromKey(ownerKey), null);
            }
            catch (COMException xc)
            {
                throw new MxMaAccessComException(xc.ToString());
            }
        }

        /// <summary>
        ///     Gets an Atoll right by owner key, right type and right code.
        ///     @param ownerKey The owner key (user login name).
        ///     @param rightList_Type The right list type.
        ///     @param rightCode The right code.
        ///     @return Returns a right instance.
        /// </summary>
        /// <exception cref="MxMaAccessInsertException">Raised when there is a MaAccess specific error during insertion.</exception>
        /// <exception cref="MxMaAccessComException">Raised when a COM exception has been thrown.</exception>

        private Right LoadRight(string ownerKey, Right.Types rightList_Type, int rightCode)
        {
            // Returns one typed right for the owner, reading its row or creating the row when none
            // exists. The type picks which Security class is built and how its code is set; an
            // unlisted type such as RT_USER throws MxException before the table is touched, and
            // that exception passes through because only COMException is caught.
            try
            {
                Right right = null;

                if (rightList_Type == Right.Types.RT_PERMISSION)
                {
                    SecurityPermissions item = null;
                    item = new SecurityPermissions();

                    // Permissions are set through the RightCode property, unlike the other three
                    // types below, which assign m_RightCode directly and call updateKeyFromRight.
                    item.RightCode = (RightCodePermissions) rightCode;
                    right = item;
                }
                else if (rightList_Type == Right.Types.RT_PRIVILEGE)
                {
                    SecurityPrivilege item = null;

                    item = new SecurityPrivilege();
                    // The double cast leaves the int value unchanged: it is cast to the enum and
                    // straight back to int before being stored.
                    item.m_RightCode = (int) (RightCodePrivileges) rightCode;
                    item.updateKeyFromRight();
                    right = item;
                }
                else if (rightList_Type == Right.Types.RT_ROLE)
                {
                    SecurityRole item = null;

                    item = new SecurityRole();
                    item.m_RightCode = (int) (RightCodeUserRoles) rightCode;
                    item.updateKeyFromRight();
                    right = item;
                }
                else if (rightList_Type == Right.Types.RT_PRINTING)
                {
                    SecurityPrinting item = null;

                    item = new SecurityPrinting();
                    item.m_RightCode = (int) (RightCodePrintings) rightCode;
                    item.updateKeyFromRight();
                    right = item;
                }
                else
                    throw new MxException(ar.coe(57312));

                // The lookup key is the owner id plus the right's code name, as returned by
                // getObjectName for the requested code; nothing else is set after Clear.
                m_rightsTable.Clear();
                m_rightsTable.Owner_Id = User.GetUserIdFromKey(ownerKey);
                m_rightsTable.Right_Code = right.getObjectName((int) rightCode);

                // Found: Reset receives the selected row and EndSelect closes it. Not found:
                // Insert creates the row from the fields set above and Reset follows, with no
                // EndSelect on that path. A failed Insert throws MxMaAccessInsertException with
                // the table's last event description.
                if (m_rightsTable.Select(1))
                {
                    right.Reset(m_rightsTable);
                    m_rightsTable.EndSelect();
                }
                else if (m_rightsTable.Insert())
                    right.Reset(m_rightsTable);
                else
                    throw new MxMaAccessInsertException(m_rightsTable.GetLastEventDesc());

                return right;
            }
            catch (COMException xc)
            {
                // Unlike the other methods, a COMException here is rethrown as a plain MxException
                // holding only the message, not as MxMaAccessComException with the full exception
                // text.
                throw new MxException(xc.Message);
            }
        }

        /// <summary>
        ///     Gets the right value.
        ///     @param grantedRights The granted rights mask.
        ///     @param deniedRights The denied rights mask.
        ///     @param rightCodeValue The right code value.
        ///     @result Returns a right value enumeration member.
        /// </summary>

        private RightValues GetRightValue(int grantedRights, int deniedRights, int rightCodeValue)
        {
            // Deny takes precedence over Grant because the denied mask is tested first. Example:
            // grantedRights 5 (bits 1 and 4) and deniedRights 4 (bit 4); code 4 gives Deny
            // although it is also granted, code 1 gives Grant, and code 2 is in neither mask and
            // gives Default. With a rightCodeValue of several bits, any one of them set counts.
            if ((deniedRights & rightCodeValue) != 0)
                return RightValues.Deny;
            else
            {
                if ((grantedRights & rightCodeValue) != 0)
                    return RightValues.Grant;
                else
                    return RightValues.Default;
            }
        }

        /// <summary>
        /// Writes one right's three-state value into the pair of masks for a slot: granted at
        /// relativeIdx, denied at relativeIdx + 25. After each call at most one of the two bits is
        /// set. relativeIdx must be 0 to 24 for the 50-element array; every caller in this class
        /// passes a slot in that range.
        /// </summary>
        private void SetRightValue(int[] rights, int relativeIdx, int rightCodeValue, RightValues value)
        {
            switch (value)
            {
                // Default, and any value other than Grant or Deny, clears the bit in both masks,
                // so the right has no explicit setting. Example: rights[18] = 4096 and rights[43]
                // = 0 for a granted RunSCP bit; Default leaves both at 0.
                default:
                    rights[relativeIdx] = rights[relativeIdx] & (~rightCodeValue);
                    rights[relativeIdx + 25] = rights[relativeIdx + 25] & (~rightCodeValue);
                    break;
                // Grant sets the granted bit and clears the denied one. Example: rights[18] = 0
                // and rights[43] = 4096; Grant with 4096 gives rights[18] = 4096 and rights[43] =
                // 0.
                case RightValues.Grant:
                    rights[relativeIdx] = rights[relativeIdx] | rightCodeValue;
                    rights[relativeIdx + 25] = rights[relativeIdx + 25] & (~rightCodeValue);
                    break;
                // Deny is the mirror image: the denied bit is set and the granted bit cleared, so
                // GetRightValue on the same slot pair returns Deny.
                case RightValues.Deny:
                    rights[relativeIdx] = rights[relativeIdx] & (~rightCodeValue);
                    rights[relativeIdx + 25] = rights[relativeIdx + 25] | rightCodeValue;
                    break;
            }
        }

        /// <summary>
        /// The reverse of ParseEffectiveRights: packs a right list into the effective-rights buffer
        /// (granted masks in slots 0-24, denied masks in 25-49, four little-endian bytes each), using
        /// the same slot and bit of each right. Rights the buffer has no slot for are left out.
        /// </summary>
        private object PackEffectiveRights(RightList rightList)
        {
            // Fifty zeroed masks, 25 granted slots followed by 25 denied slots, so a right absent
            // from the list reads back as Default. Rights whose class is none of the four, or
            // whose code has no case, add nothing.
            int[] rights = new int[50];
            foreach (Right right in rightList)
            {
                // Each permission kind has its own slot, with Read, Insert, Modify and Delete at
                // bits 1, 2, 4 and 8. Slots 1 and 17 are not written by any case. Example: a
                // Contact permission with Read Grant and Delete Deny leaves rights[2] = 1 and
                // rights[27] = 8.
                SecurityPermissions permissions = right as SecurityPermissions;
                if (permissions != null)
                {
                    switch (permissions.m_RightCode)
                    {
                        case (int)RightCodePermissions.aemTransaction: SetRightValue(rights, 0, 1, permissions.Read); SetRightValue(rights, 0, 2, permissions.Insert); SetRightValue(rights, 0, 4, permissions.Modify); SetRightValue(rights, 0, 8, permissions.Delete); break;
                        case (int)RightCodePermissions.aemContact: SetRightValue(rights, 2, 1, permissions.Read); SetRightValue(rights, 2, 2, permissions.Insert); SetRightValue(rights, 2, 4, permissions.Modify); SetRightValue(rights, 2, 8, permissions.Delete); break;
                        case (int)RightCodePermissions.aemCompany: SetRightValue(rights, 3, 1, permissions.Read); SetRightValue(rights, 3, 2, permissions.Insert); SetRightValue(rights, 3, 4, permissions.Modify); SetRightValue(rights, 3, 8, permissions.Delete); break;
                        case (int)RightCodePermissions.aemGroup: SetRightValue(rights, 4, 1, permissions.Read); SetRightValue(rights, 4, 2, permissions.Insert); SetRightValue(rights, 4, 4, permissions.Modify); SetRightValue(rights, 4, 8, permissions.Delete); break;
                        case (int)RightCodePermissions.aemPhoneCall: SetRightValue(rights, 5, 1, permissions.Read); SetRightValue(rights, 5, 2, permissions.Insert); SetRightValue(rights, 5, 4, permissions.Modify); SetRightValue(rights, 5, 8, permissions.Delete); break;
                        case (int)RightCodePermissions.aemUser: SetRightValue(rights, 6, 1, permissions.Read); SetRightValue(rights, 6, 2, permissions.Insert); SetRightValue(rights, 6, 4, permissions.Modify); SetRightValue(rights, 6, 8, permissions.Delete); break;
                        case (int)RightCodePermissions.aemFax: SetRightValue(rights, 7, 1, permissions.Read); SetRightValue(rights, 7, 2, permissions.Insert); SetRightValue(rights, 7, 4, permissions.Modify); SetRightValue(rights, 7, 8, permissions.Delete); break;
                        case (int)RightCodePermissions.aemEmail: SetRightValue(rights, 21, 1, permissions.Read); SetRightValue(rights, 21, 2, permissions.Insert); SetRightValue(rights, 21, 4, permissions.Modify); SetRightValue(rights, 21, 8, permissions.Delete); break;
                        case (int)RightCodePermissions.aemEmailTemplate: SetRightValue(rights, 22, 1, permissions.Read); SetRightValue(rights, 22, 2, permissions.Insert); SetRightValue(rights, 22, 4, permissions.Modify); SetRightValue(rights, 22, 8, permissions.Delete); break;
                        case (int)RightCodePermissions.aemProspect: SetRightValue(rights, 8, 1, permissions.Read); SetRightValue(rights, 8, 2, permissions.Insert); SetRightValue(rights, 8, 4, permissions.Modify); SetRightValue(rights, 8, 8, permissions.Delete); break;
                        case (int)RightCodePermissions.aemMail: SetRightValue(rights, 9, 1, permissions.Read); SetRightValue(rights, 9, 2, permissions.Insert); SetRightValue(rights, 9, 4, permissions.Modify); SetRightValue(rights, 9, 8, permissions.Delete); break;
                        case (int)RightCodePermissions.aemTransactionArchive: SetRightValue(rights, 10, 1, permissions.Read); SetRightValue(rights, 10, 2, permissions.Insert); SetRightValue(rights, 10, 4, permissions.Modify); SetRightValue(rights, 10, 8, permissions.Delete); break;
                        case (int)RightCodePermissions.aemContactArchive: SetRightValue(rights, 11, 1, permissions.Read); SetRightValue(rights, 11, 2, permissions.Insert); SetRightValue(rights, 11, 4, permissions.Modify); SetRightValue(rights, 11, 8, permissions.Delete); break;
                        case (int)RightCodePermissions.aemIncident: SetRightValue(rights, 12, 1, permissions.Read); SetRightValue(rights, 12, 2, permissions.Insert); SetRightValue(rights, 12, 4, permissions.Modify); SetRightValue(rights, 12, 8, permissions.Delete); break;
                        case (int)RightCodePermissions.aemExtendedField: SetRightValue(rights, 13, 1, permissions.Read); SetRightValue(rights, 13, 2, permissions.Insert); SetRightValue(rights, 13, 4, permissions.Modify); SetRightValue(rights, 13, 8, permissions.Delete); break;
                        case (int)RightCodePermissions.aemExtendedFieldOption: SetRightValue(rights, 14, 1, permissions.Read); SetRightValue(rights, 14, 2, permissions.Insert); SetRightValue(rights, 14, 4, permissions.Modify); SetRightValue(rights, 14, 8, permissions.Delete); break;
                        case (int)RightCodePermissions.aemMassMailer: SetRightValue(rights, 15, 1, permissions.Read); SetRightValue(rights, 15, 2, permissions.Insert); SetRightValue(rights, 15, 4, permissions.Modify); SetRightValue(rights, 15, 8, permissions.Delete); break;
                        case (int)RightCodePermissions.aemMailingProspect: SetRightValue(rights, 16, 1, permissions.Read); SetRightValue(rights, 16, 2, permissions.Insert); SetRightValue(rights, 16, 4, permissions.Modify); SetRightValue(rights, 16, 8, permissions.Delete); break;
                        case (int)RightCodePermissions.aemSnailMailer: SetRightValue(rights, 23, 1, permissions.Read); SetRightValue(rights, 23, 2, permissions.Insert); SetRightValue(rights, 23, 4, permissions.Modify); SetRightValue(rights, 23, 8, permissions.Delete); break;
                        case (int)RightCodePermissions.aemActivity: SetRightValue(rights, 24, 1, permissions.Read); SetRightValue(rights, 24, 2, permissions.Insert); SetRightValue(rights, 24, 4, permissions.Modify); SetRightValue(rights, 24, 8, permissions.Delete); break;
                    }
                    // continue skips the remaining type tests, so a right handled as a permission
                    // is not tested against the other three types.
                    continue;
                }
                SecurityPrivilege privilege = right as SecurityPrivilege;
                if (privilege != null)
                {
                    switch (privilege.m_RightCode)
                    {
                        // All privileges share slot 18 (denied in 43), each on its own bit: 1, 2,
                        // 8, 16, 32, 64, 128, 256, 512, 1024, 2048, 4096, 8192, 16384, 32768 and
                        // 65536. These are the same bits ParseEffectiveRights reads back.
                        case (int)RightCodePrivileges.aeprInstallUpgradeAlarms: SetRightValue(rights, 18, 1, privilege.Access); break;
                        case (int)RightCodePrivileges.aeprRunSCP: SetRightValue(rights, 18, 4096, privilege.Access); break;
                        case (int)RightCodePrivileges.aeprModifyAnotherUsersPreferences: SetRightValue(rights, 18, 2, privilege.Access); break;
                        case (int)RightCodePrivileges.aeprModifyGroupLeaderList: SetRightValue(rights, 18, 8192, privilege.Access); break;
                        case (int)RightCodePrivileges.aeprModifyCompanies: SetRightValue(rights, 18, 32, privilege.Access); break;
                        case (int)RightCodePrivileges.aeprModifyPublicGroups: SetRightValue(rights, 18, 512, privilege.Access); break;
                        case (int)RightCodePrivileges.aeprModifyAnotherUsersRights: SetRightValue(rights, 18, 1024, privilege.Access); break;
                        case (int)RightCodePrivileges.aeprViewArchive: SetRightValue(rights, 18, 2048, privilege.Access); break;
                        case (int)RightCodePrivileges.aeprViewAlarms: SetRightValue(rights, 18, 8, privilege.Access); break;
                        case (int)RightCodePrivileges.aeprViewGroupCalendars: SetRightValue(rights, 18, 256, privilege.Access); break;
                        case (int)RightCodePrivileges.aeprArchive: SetRightValue(rights, 18, 16384, privilege.Access); break;
                        case (int)RightCodePrivileges.aeprCreateEditGroupCalendars: SetRightValue(rights, 18, 32768, privilege.Access); break;
                        case (int)RightCodePrivileges.aeprChooseLanguage: SetRightValue(rights, 18, 65536, privilege.Access); break;
                        // The password-policy privilege has no bit in slot 18 and nothing is
                        // written for it, so its value in the user list does not reach the buffer;
                        // ParseEffectiveRights reads it from whole slots 17 and 42 instead.
                        case (int)RightCodePrivileges.aeprPasswordPolicy:  break;
                        case (int)RightCodePrivileges.aeprCreateCampaignOffer: SetRightValue(rights, 18, 16, privilege.Access); break;
                        case (int)RightCodePrivileges.aeprMembershipAccess: SetRightValue(rights, 18, 64, privilege.Access); break;
                        case (int)RightCodePrivileges.aeprFollowDendriteProcess: SetRightValue(rights, 18, 128, privilege.Access); break;
                    }
                    continue;
                }
                SecurityRole role = right as SecurityRole;
                if (role != null)
                {
                    switch (role.m_RightCode)
                    {
                        // Roles use slot 19 (denied in 44) with bits 1, 2, 4, 8, 16 and 32; the
                        // user role is bit 32.
                        case (int)RightCodeUserRoles.aettUser: SetRightValue(rights, 19, 32, role.Access); break;
                        case (int)RightCodeUserRoles.aettGroupAdministrator: SetRightValue(rights, 19, 1, role.Access); break;
                        case (int)RightCodeUserRoles.aettLimitedAdministrator: SetRightValue(rights, 19, 2, role.Access); break;
                        case (int)RightCodeUserRoles.aettSystemAdministrator: SetRightValue(rights, 19, 4, role.Access); break;
                        case (int)RightCodeUserRoles.aettLimitedUser: SetRightValue(rights, 19, 8, role.Access); break;
                        case (int)RightCodeUserRoles.aettWebUser: SetRightValue(rights, 19, 16, role.Access); break;
                    }
                    continue;
                }
                SecurityPrinting printing = right as SecurityPrinting;
                if (printing != null)
                {
                    switch (printing.m_RightCode)
                    {
                        // Printing rights use slot 20 (denied in 45) with bits 1 through 64, one
                        // per printing code.
                        case (int)RightCodePrintings.aetpByLabel: SetRightValue(rights, 20, 1, printing.Access); break;
                        case (int)RightCodePrintings.aetpByReport: SetRightValue(rights, 20, 2, printing.Access); break;
                        case (int)RightCodePrintings.aetpCreateModifyPrintOptions: SetRightValue(rights, 20, 4, printing.Access); break;
                        case (int)RightCodePrintings.aetpRemoveExistingPrintOptions: SetRightValue(rights, 20, 8, printing.Access); break;
                        case (int)RightCodePrintings.aetpMergeModule: SetRightValue(rights, 20, 16, printing.Access); break;
                        case (int)RightCodePrintings.aetpDesignerModule: SetRightValue(rights, 20, 32, printing.Access); break;
                        case (int)RightCodePrintings.aetpReportsModule: SetRightValue(rights, 20, 64, printing.Access); break;
                    }
                    continue;
                }
            }
            // Serializes the masks little-endian, four bytes each, into a 200-byte array; byte
            // index*4 + shift holds bits 8*shift to 8*shift+7 of the mask. Example: rights[18] =
            // 4097 (0x1001) gives bytes 72 to 75 = 0x01, 0x10, 0x00, 0x00.
            byte[] buffer = new byte[rights.Length * 4];
            for (int index = 0; index < rights.Length; index++)
            {
                for (int shift = 0; shift < 4; shift++)
                    buffer[index * 4 + shift] = (byte)((rights[index] >> (8 * shift)) & 0xFF);
            }
            // Returned as object so it can be passed straight to EstimateEffectiveRightsEx as the
            // preferences argument.
            return buffer;
        }

        private RightList ParseEffectiveRights(object v)
        {
            // Decodes the effective-rights buffer into a fixed list of 50 entries; a null buffer
            // gives an empty list. A buffer shorter than 200 bytes throws IndexOutOfRangeException
            // while reading. Entries come in a fixed order: 20 permissions, 17 privileges, 6
            // roles, then 7 printing rights.
            RightList rightlist = new RightList();

            if (v != null)
            {
                // A cast rather than as, so a value that is not a byte array throws
                // InvalidCastException here instead of producing an empty list.
                byte[] rightBytes = (byte[]) v;
                int[] rightMasks = new int[50];

                if (0 < rightMasks.Length)
                {
                    int index;

                    index = 0;

                    // index counts masks 0 to 49 and controls the loop; index0 walks 2, 6, 10 and
                    // so on, pointing at the third byte of each four-byte group, so index0 - 2 is
                    // that group's first byte.
                    for (int index0 = 2; index < rightMasks.Length; index0 = index0 + 4)
                    {
                        // Rebuilds each mask little-endian, the inverse of PackEffectiveRights:
                        // bytes 4i+3, 4i+2, 4i+1 and 4i are combined from high to low. Example:
                        // bytes 01 10 00 00 give ((0*256 + 0)*256 + 0x10)*256 + 0x01 = 4097. A top
                        // byte of 0x80 or more pushes the product past int.MaxValue; in C#'s
                        // default unchecked arithmetic it wraps into the sign bit, which the bit
                        // tests below treat as an ordinary bit.
                        rightMasks[index] =
                            ((rightBytes[index0 + 1] * 256 + rightBytes[index0]) * 256 + rightBytes[index0 - 1]) * 256 +
                            rightBytes[index0 - 2];
                        index = index + 1;
                    }
                }

                // Permissions read granted slot s against denied slot s + 25 with the same Read,
                // Insert, Modify and Delete bits the packer writes. Slots: Transaction 0, Contact
                // 2 through Fax 7, Prospect 8 through MailingProspect 16, Email 21, EmailTemplate
                // 22, SnailMailer 23 and Activity 24.
                SecurityPermissions item = new SecurityPermissions();

                item.m_RightCode = (int)RightCodePermissions.aemTransaction;
                item.updateKeyFromRight();
                item.Read = GetRightValue(rightMasks[0], rightMasks[25], 1);
                item.Insert = GetRightValue(rightMasks[0], rightMasks[25], 2);
                item.Modify = GetRightValue(rightMasks[0], rightMasks[25], 4);
                item.Delete = GetRightValue(rightMasks[0], rightMasks[25], 8);
                rightlist.Add(item);
                item = new SecurityPermissions();
                item.m_RightCode = (int)RightCodePermissions.aemContact;
                item.updateKeyFromRight();
                item.Read = GetRightValue(rightMasks[2], rightMasks[27], 1);
                item.Insert = GetRightValue(rightMasks[2], rightMasks[27], 2);
                item.Modify = GetRightValue(rightMasks[2], rightMasks[27], 4);
                item.Delete = GetRightValue(rightMasks[2], rightMasks[27], 8);
                rightlist.Add(item);
                item = new SecurityPermissions();
                item.m_RightCode = (int)RightCodePermissions.aemCompany;
                item.updateKeyFromRight();
                item.Read = GetRightValue(rightMasks[3], rightMasks[28], 1);
                item.Insert = GetRightValue(rightMasks[3], rightMasks[28], 2);
                item.Modify = GetRightValue(rightMasks[3], rightMasks[28], 4);
                item.Delete = GetRightValue(rightMasks[3], rightMasks[28], 8);
                rightlist.Add(item);
                item = new SecurityPermissions();
                item.m_RightCode = (int)RightCodePermissions.aemGroup;
                item.updateKeyFromRight();
                item.Read = GetRightValue(rightMasks[4], rightMasks[29], 1);
                item.Insert = GetRightValue(rightMasks[4], rightMasks[29], 2);
                item.Modify = GetRightValue(rightMasks[4], rightMasks[29], 4);
                item.Delete = GetRightValue(rightMasks[4], rightMasks[29], 8);
                rightlist.Add(item);
                item = new SecurityPermissions();
                item.m_RightCode = (int)RightCodePermissions.aemPhoneCall;
                item.updateKeyFromRight();
                item.Read = GetRightValue(rightMasks[5], rightMasks[30], 1);
                item.Insert = GetRightValue(rightMasks[5], rightMasks[30], 2);
                item.Modify = GetRightValue(rightMasks[5], rightMasks[30], 4);
                item.Delete = GetRightValue(rightMasks[5], rightMasks[30], 8);
                rightlist.Add(item);
                item = new SecurityPermissions();
                item.m_RightCode = (int)RightCodePermissions.aemUser;
                item.updateKeyFromRight();
                item.Read = GetRightValue(rightMasks[6], rightMasks[31], 1);
                item.Insert = GetRightValue(rightMasks[6], rightMasks[31], 2);
                item.Modify = GetRightValue(rightMasks[6], rightMasks[31], 4);
                item.Delete = GetRightValue(rightMasks[6], rightMasks[31], 8);
                rightlist.Add(item);
                item = new SecurityPermissions();
                item.m_RightCode = (int)RightCodePermissions.aemFax;
                item.updateKeyFromRight();
                item.Read = GetRightValue(rightMasks[7], rightMasks[32], 1);
                item.Insert = GetRightValue(rightMasks[7], rightMasks[32], 2);
                item.Modify = GetRightValue(rightMasks[7], rightMasks[32], 4);
                item.Delete = GetRightValue(rightMasks[7], rightMasks[32], 8);
                rightlist.Add(item);
                item = new SecurityPermissions();
                item.m_RightCode = (int)RightCodePermissions.aemEmail;
                item.updateKeyFromRight();
                item.Read = GetRightValue(rightMasks[21], rightMasks[46], 1);
                item.Insert = GetRightValue(rightMasks[21], rightMasks[46], 2);
                item.Modify = GetRightValue(rightMasks[21], rightMasks[46], 4);
                item.Delete = GetRightValue(rightMasks[21], rightMasks[46], 8);
                rightlist.Add(item);
                item = new SecurityPermissions();
                item.m_RightCode = (int)RightCodePermissions.aemEmailTemplate;
                item.updateKeyFromRight();
                item.Read = GetRightValue(rightMasks[22], rightMasks[47], 1);
                item.Insert = GetRightValue(rightMasks[22], rightMasks[47], 2);
                item.Modify = GetRightValue(rightMasks[22], rightMasks[47], 4);
                item.Delete = GetRightValue(rightMasks[22], rightMasks[47], 8);
                rightlist.Add(item);
                item = new SecurityPermissions();
                item.m_RightCode = (int)RightCodePermissions.aemProspect;
                item.updateKeyFromRight();
                item.Read = GetRightValue(rightMasks[8], rightMasks[33], 1);
                item.Insert = GetRightValue(rightMasks[8], rightMasks[33], 2);
                item.Modify = GetRightValue(rightMasks[8], rightMasks[33], 4);
                item.Delete = GetRightValue(rightMasks[8], rightMasks[33], 8);
                rightlist.Add(item);
                item = new SecurityPermissions();
                item.m_RightCode = (int)RightCodePermissions.aemMail;
                item.updateKeyFromRight();
                item.Read = GetRightValue(rightMasks[9], rightMasks[34], 1);
                item.Insert = GetRightValue(rightMasks[9], rightMasks[34], 2);
                item.Modify = GetRightValue(rightMasks[9], rightMasks[34], 4);
                item.Delete = GetRightValue(rightMasks[9], rightMasks[34], 8);
                rightlist.Add(item);
                item = new SecurityPermissions();
                item.m_RightCode = (int)RightCodePermissions.aemTransactionArchive;
                item.updateKeyFromRight();
                item.Read = GetRightValue(rightMasks[10], rightMasks[35], 1);
                item.Insert = GetRightValue(rightMasks[10], rightMasks[35], 2);
                item.Modify = GetRightValue(rightMasks[10], rightMasks[35], 4);
                item.Delete = GetRightValue(rightMasks[10], rightMasks[35], 8);
                rightlist.Add(item);
                item = new SecurityPermissions();
                item.m_RightCode = (int)RightCodePermissions.aemContactArchive;
                item.updateKeyFromRight();
                item.Read = GetRightValue(rightMasks[11], rightMasks[36], 1);
                item.Insert = GetRightValue(rightMasks[11], rightMasks[36], 2);
                item.Modify = GetRightValue(rightMasks[11], rightMasks[36], 4);
                item.Delete = GetRightValue(rightMasks[11], rightMasks[36], 8);
                rightlist.Add(item);
                item = new SecurityPermissions();
                item.m_RightCode = (int)RightCodePermissions.aemIncident;
                item.updateKeyFromRight();
                item.Read = GetRightValue(rightMasks[12], rightMasks[37], 1);
                item.Insert = GetRightValue(rightMasks[12], rightMasks[37], 2);
                item.Modify = GetRightValue(rightMasks[12], rightMasks[37], 4);
                item.Delete = GetRightValue(rightMasks[12], rightMasks[37], 8);
                rightlist.Add(item);
                item = new SecurityPermissions();
                item.m_RightCode = (int)RightCodePermissions.aemExtendedField;
                item.updateKeyFromRight();
                item.Read = GetRightValue(rightMasks[13], rightMasks[38], 1);
                item.Insert = GetRightValue(rightMasks[13], rightMasks[38], 2);
                item.Modify = GetRightValue(rightMasks[13], rightMasks[38], 4);
                item.Delete = GetRightValue(rightMasks[13], rightMasks[38], 8);
                rightlist.Add(item);
                item = new SecurityPermissions();
                item.m_RightCode = (int)RightCodePermissions.aemExtendedFieldOption;
                item.updateKeyFromRight();
                item.Read = GetRightValue(rightMasks[14], rightMasks[39], 1);
                item.Insert = GetRightValue(rightMasks[14], rightMasks[39], 2);
                item.Modify = GetRightValue(rightMasks[14], rightMasks[39], 4);
                item.Delete = GetRightValue(rightMasks[14], rightMasks[39], 8);
                rightlist.Add(item);
                item = new SecurityPermissions();
                item.m_RightCode = (int)RightCodePermissions.aemMassMailer;
                item.updateKeyFromRight();
                item.Read = GetRightValue(rightMasks[15], rightMasks[40], 1);
                item.Insert = GetRightValue(rightMasks[15], rightMasks[40], 2);
                item.Modify = GetRightValue(rightMasks[15], rightMasks[40], 4);
                item.Delete = GetRightValue(rightMasks[15], rightMasks[40], 8);
                rightlist.Add(item);
                item = new SecurityPermissions();
                item.m_RightCode = (int)RightCodePermissions.aemMailingProspect;
                item.updateKeyFromRight();
                item.Read = GetRightValue(rightMasks[16], rightMasks[41], 1);
                item.Insert = GetRightValue(rightMasks[16], rightMasks[41], 2);
                item.Modify = GetRightValue(rightMasks[16], rightMasks[41], 4);
                item.Delete = GetRightValue(rightMasks[16], rightMasks[41], 8);
                rightlist.Add(item);
                item = new SecurityPermissions();
                item.m_RightCode = (int)RightCodePermissions.aemSnailMailer;
                item.updateKeyFromRight();
                item.Read = GetRightValue(rightMasks[23], rightMasks[48], 1);
                item.Insert = GetRightValue(rightMasks[23], rightMasks[48], 2);
                item.Modify = GetRightValue(rightMasks[23], rightMasks[48], 4);
                item.Delete = GetRightValue(rightMasks[23], rightMasks[48], 8);
                rightlist.Add(item);
                item = new SecurityPermissions();
                item.m_RightCode = (int)RightCodePermissions.aemActivity;
                item.updateKeyFromRight();
                item.Read = GetRightValue(rightMasks[24], rightMasks[49], 1);
                item.Insert = GetRightValue(rightMasks[24], rightMasks[49], 2);
                item.Modify = GetRightValue(rightMasks[24], rightMasks[49], 4);
                item.Delete = GetRightValue(rightMasks[24], rightMasks[49], 8);
                rightlist.Add(item);

                // Privileges read single bits of slot 18 against denied slot 43, through
                // GetRightValue so a denied bit wins. Example: rights[18] = 4097 and rights[43] =
                // 4096 give InstallUpgradeAlarms Grant and RunSCP Deny.
                SecurityPrivilege privilege = new SecurityPrivilege();

                privilege.m_RightCode = (int)RightCodePrivileges.aeprInstallUpgradeAlarms;
                privilege.updateKeyFromRight();
                privilege.Access = GetRightValue(rightMasks[18], rightMasks[43], 1);
                rightlist.Add(privilege);
                privilege = new SecurityPrivilege();
                privilege.m_RightCode = (int)RightCodePrivileges.aeprRunSCP;
                privilege.updateKeyFromRight();
                privilege.Access = GetRightValue(rightMasks[18], rightMasks[43], 4096);
                rightlist.Add(privilege);
                privilege = new SecurityPrivilege();
                privilege.m_RightCode = (int)RightCodePrivileges.aeprModifyAnotherUsersPreferences;
                privilege.updateKeyFromRight();
                privilege.Access = GetRightValue(rightMasks[18], rightMasks[43], 2);
                rightlist.Add(privilege);
                privilege = new SecurityPrivilege();
                privilege.m_RightCode = (int)RightCodePrivileges.aeprModifyGroupLeaderList;
                privilege.updateKeyFromRight();
                privilege.Access = GetRightValue(rightMasks[18], rightMasks[43], 8192);
                rightlist.Add(privilege);
                privilege = new SecurityPrivilege();
                privilege.m_RightCode = (int)RightCodePrivileges.aeprModifyCompanies;
                privilege.updateKeyFromRight();
                privilege.Access = GetRightValue(rightMasks[18], rightMasks[43], 32);
                rightlist.Add(privilege);
                privilege = new SecurityPrivilege();
                privilege.m_RightCode = (int)RightCodePrivileges.aeprModifyPublicGroups;
                privilege.updateKeyFromRight();
                privilege.Access = GetRightValue(rightMasks[18], rightMasks[43], 512);
                rightlist.Add(privilege);
                privilege = new SecurityPrivilege();
                privilege.m_RightCode = (int)RightCodePrivileges.aeprModifyAnotherUsersRights;
                privilege.updateKeyFromRight();
                privilege.Access = GetRightValue(rightMasks[18], rightMasks[43], 1024);
                rightlist.Add(privilege);
                privilege = new SecurityPrivilege();
                privilege.m_RightCode = (int)RightCodePrivileges.aeprViewArchive;
                privilege.updateKeyFromRight();
                privilege.Access = GetRightValue(rightMasks[18], rightMasks[43], 2048);
                rightlist.Add(privilege);
                privilege = new SecurityPrivilege();
                privilege.m_RightCode = (int)RightCodePrivileges.aeprViewAlarms;
                privilege.updateKeyFromRight();
                privilege.Access = GetRightValue(rightMasks[18], rightMasks[43], 8);
                rightlist.Add(privilege);
                privilege = new SecurityPrivilege();
                privilege.m_RightCode = (int)RightCodePrivileges.aeprViewGroupCalendars;
                privilege.updateKeyFromRight();
                privilege.Access = GetRightValue(rightMasks[18], rightMasks[43], 256);
                rightlist.Add(privilege);
                privilege = new SecurityPrivilege();
                privilege.m_RightCode = (int)RightCodePrivileges.aeprArchive;
                privilege.updateKeyFromRight();
                privilege.Access = GetRightValue(rightMasks[18], rightMasks[43], 16384);
                rightlist.Add(privilege);
                privilege = new SecurityPrivilege();
                privilege.m_RightCode = (int)RightCodePrivileges.aeprCreateEditGroupCalendars;
                privilege.updateKeyFromRight();
                privilege.Access = GetRightValue(rightMasks[18], rightMasks[43], 32768);
                rightlist.Add(privilege);
                privilege = new SecurityPrivilege();
                privilege.m_RightCode = (int)RightCodePrivileges.aeprChooseLanguage;
                privilege.updateKeyFromRight();
                privilege.Access = GetRightValue(rightMasks[18], rightMasks[43], 65536);
                rightlist.Add(privilege);
                privilege = new SecurityPrivilege();
                privilege.m_RightCode = (int)RightCodePrivileges.aeprPasswordPolicy;
                privilege.updateKeyFromRight();

                // Password policy tests whole masks instead of one bit: any nonzero denied slot 42
                // gives Deny, otherwise any nonzero slot 17 gives Grant, else Default.
                // PackEffectiveRights leaves both slots zero, so this value comes only from what
                // the estimate puts in the returned buffer.
                if (rightMasks[42] != 0)
                {
                    privilege.Access = RightValues.Deny;
                }
                else if (rightMasks[17] != 0)
                {
                    privilege.Access = RightValues.Grant;
                }
                else
                {
                    privilege.Access = RightValues.Default;
                }

                rightlist.Add(privilege);
                privilege = new SecurityPrivilege();
                privilege.m_RightCode = (int)RightCodePrivileges.aeprCreateCampaignOffer;
                privilege.updateKeyFromRight();
                privilege.Access = GetRightValue(rightMasks[18], rightMasks[43], 16);
                rightlist.Add(privilege);
                privilege = new SecurityPrivilege();
                privilege.m_RightCode = (int)RightCodePrivileges.aeprMembershipAccess;
                privilege.updateKeyFromRight();
                privilege.Access = GetRightValue(rightMasks[18], rightMasks[43], 64);
                rightlist.Add(privilege);
                privilege = new SecurityPrivilege();
                privilege.m_RightCode = (int)RightCodePrivileges.aeprFollowDendriteProcess;
                privilege.updateKeyFromRight();
                privilege.Access = GetRightValue(rightMasks[18], rightMasks[43], 128);
                rightlist.Add(privilege);

                SecurityPrinting printing = null;
                // Roles come from slot 19 against 44 and printing rights from slot 20 against 45,
                // at the same bits PackEffectiveRights uses, so the two methods agree on every
                // role and printing bit.
                SecurityRole role = new SecurityRole();

                role.m_RightCode = (int)RightCodeUserRoles.aettUser;
                role.updateKeyFromRight();
                role.Access = GetRightValue(rightMasks[19], rightMasks[44], 32);
                rightlist.Add(role);
                role = new SecurityRole();
                role.m_RightCode = (int)RightCodeUserRoles.aettGroupAdministrator;
                role.updateKeyFromRight();
                role.Access = GetRightValue(rightMasks[19], rightMasks[44], 1);
                rightlist.Add(role);
                role = new SecurityRole();
                role.m_RightCode = (int)RightCodeUserRoles.aettLimitedAdministrator;
                role.updateKeyFromRight();
                role.Access = GetRightValue(rightMasks[19], rightMasks[44], 2);
                rightlist.Add(role);
                role = new SecurityRole();
                role.m_RightCode = (int)RightCodeUserRoles.aettSystemAdministrator;
                role.updateKeyFromRight();
                role.Access = GetRightValue(rightMasks[19], rightMasks[44], 4);
                rightlist.Add(role);
                role = new SecurityRole();
                role.m_RightCode = (int)RightCodeUserRoles.aettLimitedUser;
                role.updateKeyFromRight();
                role.Access = GetRightValue(rightMasks[19], rightMasks[44], 8);
                rightlist.Add(role);
                role = new SecurityRole();
                role.m_RightCode = (int)RightCodeUserRoles.aettWebUser;
                role.updateKeyFromRight();
                role.Access = GetRightValue(rightMasks[19], rightMasks[44], 16);
                rightlist.Add(role);
                printing = new SecurityPrinting();
                printing.m_RightCode = (int)RightCodePrintings.aetpByLabel;
                printing.updateKeyFromRight();
                printing.Access = GetRightValue(rightMasks[20], rightMasks[45], 1);
                rightlist.Add(printing);
                printing = new SecurityPrinting();
                printing.m_RightCode = (int)RightCodePrintings.aetpByReport;
                printing.updateKeyFromRight();
                printing.Access = GetRightValue(rightMasks[20], rightMasks[45], 2);
                rightlist.Add(printing);
                printing = new SecurityPrinting();
                printing.m_RightCode = (int)RightCodePrintings.aetpCreateModifyPrintOptions;
                printing.updateKeyFromRight();
                printing.Access = GetRightValue(rightMasks[20], rightMasks[45], 4);
                rightlist.Add(printing);
                printing = new SecurityPrinting();
                printing.m_RightCode = (int)RightCodePrintings.aetpRemoveExistingPrintOptions;
                printing.updateKeyFromRight();
                printing.Access = GetRightValue(rightMasks[20], rightMasks[45], 8);
                rightlist.Add(printing);
                printing = new SecurityPrinting();
                printing.m_RightCode = (int)RightCodePrintings.aetpMergeModule;
                printing.updateKeyFromRight();
                printing.Access = GetRightValue(rightMasks[20], rightMasks[45], 16);
                rightlist.Add(printing);
                printing = new SecurityPrinting();
                printing.m_RightCode = (int)RightCodePrintings.aetpDesignerModule;
                printing.updateKeyFromRight();
                printing.Access = GetRightValue(rightMasks[20], rightMasks[45], 32);
                rightlist.Add(printing);
                printing = new SecurityPrinting();
                printing.m_RightCode = (int)RightCodePrintings.aetpReportsModule;
                printing.updateKeyFromRight();
                printing.Access = GetRightValue(rightMasks[20], rightMasks[45], 64);
                rightlist.Add(printing);
            }

            // Returns the 50 decoded entries, or the empty list when the buffer was null.
            return rightlist;
        }

        /// <summary>
        ///     Gets an effective compound Atoll right list using its user right list and a group list.
        ///     @param userRightList The Atoll user right list.
        ///     @param groupList The Atoll group list.
        ///     @return Returns a compound right list instance.
        /// </summary>

        public RightList GetCompoundUserRightList(RightList userRightList, GroupList groupList)
        {
            // Computes effective rights from a user's own right list plus a group list by handing
            // both to the table's estimate call. The groups become one id string, the rights
            // become a packed buffer, and the returned buffer is parsed back into a right list.
            // groupList must not be null, since GetEnumerator is called on it before any try
            // block.
            object v = null;
            string groupIdList = null;
            // The enumerator is walked by hand with a try/finally that disposes it when it
            // implements IDisposable, the same cleanup a foreach over the collection would
            // perform.
            System.Collections.IEnumerator enumerator = groupList.GetEnumerator();

            try
            {
                while (enumerator.MoveNext())
                {
                    Group group = (Group) enumerator.Current;

                    // Group ids are joined with a fixed separator between them and none at either
                    // end. Example: groups A and B give id(A), the separator, then id(B). An empty
                    // group list leaves groupIdList null, and null is what the estimate call
                    // receives.
                    if (groupIdList == null)
                        groupIdList = User.GetUserIdFromKey(group.Key);
                    else
                        groupIdList = groupIdList + ar.coe(23065) + User.GetUserIdFromKey(group.Key);
                }
            }
            finally
            {
                System.IDisposable disposable = enumerator as System.IDisposable;

                if (disposable != null)
                    disposable.Dispose();
            }

            try
            {
                v = null;

                object preferences = null;

                // Slots for rights missing from userRightList stay zero in the buffer, which reads
                // as Default for those rights.
                preferences = PackEffectiveRights(userRightList);

                // The estimate call fills v through its out parameter; when it leaves v null,
                // ParseEffectiveRights returns an empty list rather than failing.
                m_rightsTable.EstimateEffectiveRightsEx(preferences, groupIdList, out v);
                return ParseEffectiveRights(v);
            }
            catch (COMException xc)
            {
                throw new MxMaAccessComException(xc.ToString());
            }
        }

        /// <summary>
        ///     Attempts to free released managed resources.
        ///     @param releaseManagedResources A boolean value that indicates if managed resources should be released.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool releaseManagedResources)
        {
            // With releaseManagedResources true the COM table is released first, and the finally
            // makes base.Dispose(true) run even when that release throws. With false, only the
            // base class runs, also with false, and the table is not touched.
            if (releaseManagedResources)
                try
                {
                    ReleaseRightsTable();
                }
                finally
                {
                    base.Dispose(true);
                }
            else
                base.Dispose(false);
        }
    }
}
