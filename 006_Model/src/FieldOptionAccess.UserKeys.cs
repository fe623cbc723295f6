/*
 * Builds the lists of user and group keys that access and assignment fields offer as choices, plus
 * the option lists for processes, user-defined items and SAML settings. Users and security groups
 * are each read once per instance through the lazy cacheUsers and cacheGroups properties and
 * reused by every key method. Loading groups also loads users, because group membership is rebuilt
 * from each user's own group list. Most key methods add users and groups through AddUserKey and
 * AddGroupKey and then narrow the list with FilterKeysByAccess. That filter only acts when
 * ReadSharedDataFlag reports the shared-data bit set, and the flag is read from the database once
 * and cached.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

/// <exclude/>
internal partial class FieldOptionAccess : AccessBase, IFieldOptionAccess, IAccess, IDisposable, IFieldOptionStringHandler, IFieldOptionIntegerHandler, IFieldOptionStringItem2Handler, IFieldOptionTerritoryHandler, IFieldOptionProcessHandler, IFieldOptionSalesProcessHandler, IFieldOptionLocationHandler, IFieldOptionResourceHandler, IFieldOptionApptUserHandler, IFieldOptionCalendarLegendLocationHandler, IFieldOptionCalendarLegendUserHandler, IFieldOptionUdfOptionHandler, IFieldOptionStringEnumOptionHandler, IFieldOptionUdfItemOptionHandler, IFieldOptionCurrecnyCodeHandler, IFieldOptionCurrencyISOCodeHandler
{
        /// <exclude/>
        public IEnumerable<IProcessSetupObject> ReadProcess(ProcessSetupSchema schema, IScope scope, Clause q, FieldOption options)
        {
            // Lazy: nothing is read until enumeration starts (the fuller reader in FieldOptionAccess.LazyReaders.cs).
            return ReadProcessSetups(schema, scope, q, options);
        }

        /// <summary>
        /// Creates a logical clause for reading processes of the schema's entity type.
        /// </summary>
        /// <param name="schema">The process schema.</param>
        /// <param name="q">The original clause.</param>
        /// <param name="options">The field option.</param>
        /// <returns>The LogicalClause object.</returns>
        /// <exclude/>
        public LogicalClause BuildProcessClause(ProcessSetupSchema schema, Clause q, FieldOption options)
        {
            // Every condition collects here and is combined into one LogicalClause at the end, so
            // the caller's own clause narrows the result instead of replacing the entity-type
            // filter.
            List<Clause> clauses = new List<Clause>();

            // The code is copied to a local because ParseScode takes it by ref and may change it,
            // and the schema's own FID must stay as it is.
            string code = schema.Code.FID;
            // Enum.Parse throws ArgumentException when the parsed text is not an EntityType member
            // name, so a schema code without a valid type part fails here before any clause is
            // built.
            int objType = (int)Enum.Parse(typeof(EntityType), FieldCode.ParseScode(ref code, null));
            clauses.Add(new IntegerClause(StringTableLoader.GetString(18245), schema[StringTableLoader.GetString(163305)] as IntegerSchema, objType));

            // Unless disabled processes are requested, a boolean clause keeps only rows where the
            // flag field is true.
            if (!options.IncludeDisabled)
            {
                clauses.Add(new BooleanClause(StringTableLoader.GetString(18241), schema[StringTableLoader.GetString(57432)] as BooleanSchema, true));
            }

            // A null clause from the caller adds nothing, and the result is then just the
            // entity-type filter plus the optional enabled filter.
            if (q != null)
                clauses.Add(q);
            
            return new LogicalClause(StringTableLoader.GetString(39371), clauses);
        }

        /// <exclude/>
        public IEnumerable<IProcessStageSetupObject> ReadProcessStage(ProcessSetupKey key, ProcessStageSetupSchema schema, IScope scope, Clause q, FieldOption options)
        {
            // Lazy like ReadProcess: only the stages of the given process (FieldOptionAccess.LazyReaders.cs).
            return ReadProcessStageSetups(schema, scope, key, q, options);
        }

        /// <summary>
        /// Reads the user and group keys that may be chosen for an access field.
        /// </summary>
        /// <exclude/>
        internal List<UidKey> GetAccessKeys(MxFieldSchema c, bool includeUsers, bool includeGroup, bool includeAllTypes)
        {
            // Order matters: users are added and filtered first, and groups are appended only
            // after FilterKeysByAccess has run, so group keys never pass through that filter.
            List<UidKey> uidKeys = new List<UidKey>();
            if (includeUsers)
            {
                // When this privilege flag of the login user is true, the Public key goes first in
                // the list. FilterKeysByAccess always keeps it.
                bool managerOnly = loginUser.Property<PrivilegesField>(StringTableLoader.GetString(61812)).Property<IBooleanValue>(StringTableLoader.GetString(60247)).Value;
                if (managerOnly)
                {
                    uidKeys.Add(UidKey.Public);
                }

                // Each user's type is a list of integer values. A user qualifies when it holds 1
                // or 2, or when includeAllTypes skips the check. For example, a user with types
                // {3} is left out unless includeAllTypes is true.
                foreach (IUserObject user in cacheUsers)
                {
                    IMxEnum2List<UserSchema.TypeEnumSchema, UserSchema.TypeSchema, IIntegerValue> userType = user.Property<IMxEnum2List<UserSchema.TypeEnumSchema, UserSchema.TypeSchema, IIntegerValue>>(StringTableLoader.GetString(61770));

                    UserSchema.TypeSchema typeSchema = userType.Schema.Item;
                    // Probe values are built from the list's own item schema so that Contains
                    // compares like with like.
                    IIntegerValue firstType = typeSchema.CreateObject<IIntegerValue>(value => value.Value = 1);
                    IIntegerValue secondType = typeSchema.CreateObject<IIntegerValue>(value => value.Value = 2);

                    if (includeAllTypes || userType.Contains(secondType) || userType.Contains(firstType))
                    {
                        AddUserKey(uidKeys, user);
                    }
                }
            }

            FilterKeysByAccess(uidKeys);

            if (includeGroup)
            {
                IEnumerable<ISecGroupObject> groups;
                // With shared data on, only groups that list the current user as a member are
                // offered. Otherwise every cached group is offered.
                if (ReadSharedDataFlag())
                    groups = GetGroupsForCurrentUser();
                else
                    groups = cacheGroups;

                foreach (ISecGroupObject group in groups)
                {
                    AddGroupKey(uidKeys, group);
                }
            }
            return uidKeys;
        }

        /// <exclude/>
        internal List<UidKey> GetSecAccessKeys(MxFieldSchema c, bool includeMe)
        {
            List<UidKey> uidKeys = new List<UidKey>();
            // The result depends on two privilege flags of the login user. The first adds Public.
            // Without the second, nothing else is added and the list holds at most Public.
            bool managerOnly = loginUser.Property<PrivilegesField>(StringTableLoader.GetString(61812)).Property<IBooleanValue>(StringTableLoader.GetString(60247)).Value;

            if (managerOnly)
            {
                uidKeys.Add(UidKey.Public);
            }

            bool canAssign = loginUser.Property<PrivilegesField>(StringTableLoader.GetString(61812)).Property<IBooleanValue>(StringTableLoader.GetString(60261)).Value;
            if (canAssign)
            {
                // When the schema matches this name, the choices are the login user plus the
                // groups the current user belongs to. Otherwise all users, including inactive ones
                // when includeMe is true, and all groups are offered.
                if (c.Match(StringTableLoader.GetString(53344)))
                {
                    uidKeys.AddRange(GetAllGroupKeys((c as SecAccessSchema).Item));
                }
                else
                {
                    uidKeys.AddRange(GetUserAndGroupKeys((c as SecAccessSchema).Item, true, includeMe));
                }

                // The filter runs on the whole list, so here it also drops groups the current user
                // cannot see when shared data is on.
                FilterKeysByAccess(uidKeys);
            }
            return uidKeys;
        }

        /// <summary>Uid of the system user that the user lists may leave out.</summary>
        protected const string MasterUserUId = UidKey.MasterUid;

        /// <exclude/>
        internal List<UidKey> GetFilteredUserKeys(UidKeySchema c, bool includeMaster)
        {
            List<UidKey> uidKeys = new List<UidKey>();
            // The master user is skipped unless includeMaster is true. Every other cached user is
            // added in cache order.
            foreach (IUserObject user in cacheUsers.Where(a => includeMaster || a.Key.Uid != MasterUserUId))
            {
                AddUserKey(uidKeys, user);
            }

            return uidKeys;
        }

        /// <exclude/>
        internal List<UidKey> GetSecondaryFilteredUserKeys(UidKeySchema c, bool includeMe)
        {
            List<UidKey> uidKeys = new List<UidKey>();
            // Here the master user is dropped only when includeMe is true.
            foreach (IUserObject user in cacheUsers.Where(a => !includeMe || a.Key.Uid != MasterUserUId))
            {
                AddUserKey(uidKeys, user);
            }

            return uidKeys;
        }

        /// <exclude/>
        protected virtual List<UidKey> LoadSalesTeamKeys(string q)
        {
            List<UidKey> uidKeys = new List<UidKey>();
            SalesTeamSchema teamSchema = ModelHelpers.GetSchema<SalesTeamSchema>(Context);
            {
                KeySchema keySchema = teamSchema[StringTableLoader.GetString(16533)] as KeySchema;

                IScope scope = new Scope(StringTableLoader.GetString(163647));
                // int.Parse throws FormatException if q is not a whole number, so q must be a
                // numeric team key, for example "12".
                Clause clause = new MxInt32KeyClause(StringTableLoader.GetString(18245), keySchema, keySchema.CreateObject<MxInt32KeyBase>((MxInt32KeyBase x) => { x.Assign(int.Parse(q)); return true; }));
                using (var access = Context.CreateAccess<ISalesTeamSearcher>(null, StringTableLoader.GetString(2463)))
                {
                    // Only the first team the read returns is used, and its user key list is
                    // copied as is. If the read returns false, the result is an empty list.
                    if (access.Read(teamSchema, scope, clause, new ReadOption(0)))
                    {
                        ISalesTeamObject intFertigItem = access.First();
                        uidKeys.AddRange(intFertigItem.Property<UidKeyEnum>(StringTableLoader.GetString(163647)));
                    }
                }
            }

            return uidKeys;
        }

        /// <exclude/>
        internal List<UidKey> GetUserAndGroupKeys(UidKeySchema c, bool includeGroup, bool includeAll)
        {
            List<UidKey> uidKeys = new List<UidKey>();
            foreach (IUserObject user in cacheUsers)
            {
                // Unless includeAll is set, users whose boolean property is false are skipped.
                if (!includeAll && !user.Property<IBooleanValue>(StringTableLoader.GetString(68003)).Value)
                {
                    continue;
                }
                AddUserKey(uidKeys, user);
            }

            if (includeGroup)
            {
                foreach (ISecGroupObject group in cacheGroups)
                {
                    AddGroupKey(uidKeys, group);
                }
            }
            return uidKeys;
        }

        /// <exclude/>
        internal List<UidKey> GetAllGroupKeys(UidKeySchema c)
        {
            List<UidKey> uidKeys = new List<UidKey>();
            // The login user comes first, followed by each group whose member list contains the
            // current user id.
            AddLoginUserKey(uidKeys);

            foreach (var group in GetGroupsForCurrentUser())
            {
                AddGroupKey(uidKeys, group);
            }
            return uidKeys;
        }

        /// <exclude/>
        internal void FilterKeysByAccess(List<UidKey> uidKeys)
        {
            // With shared data off, the list is left exactly as given.
            if (!ReadSharedDataFlag())
                return;
            
            List<UidKey> temp = new List<UidKey>();
            UidKey publicKey = UidKey.Public;
            List<string> allUsers = new List<string>();

            // allUsers becomes the set of uids the current user may see: its own id, every group
            // it belongs to, and the members of those groups that are not in allowedUids.
            allUsers.Add(Context.CurrentUserId);
            foreach (ISecGroupObject group in cacheGroups)
            {
                IEnumerable<string> groupMembers = group.Property<UidKeyEnum>(StringTableLoader.GetString(29955)).Select(key => key.Uid);
                if (groupMembers.Contains(Context.CurrentUserId))
                {
                    // A group whose uid is in allowedUids still counts as visible, but its members
                    // are not added. For example, if the current user is in groups G1 and G2 and
                    // only G2 is in allowedUids, the visible set is the user, G1's members, G1 and
                    // G2.
                    if (!allowedUids.Contains(group.Key.Uid))
                    {
                        foreach (string uid in groupMembers)
                        {
                            if (!allUsers.Contains(uid))
                             allUsers.Add(uid);
                        }
                    }
            
                    allUsers.Add(group.Key.Uid);
                }
            }
            
            foreach (UidKey uidKey in uidKeys)
            {
                // Keys with an empty uid and the Public key are always kept, whether or not they
                // appear in the visible set.
                if (allUsers.Contains(uidKey.Uid) || uidKey.Uid.Length == 0 || uidKey.Uid.Equals(publicKey.Uid))
                {
                    temp.Add(uidKey);
                }
            }

            // The caller's list is changed in place, so callers do not need a return value and
            // keep their own list reference.
            uidKeys.Clear();
            uidKeys.AddRange(temp);
        }

        /// <exclude/>
        protected virtual bool ReadSharedDataFlag()
        {
            // The database is queried only on the first call. Later calls return the stored
            // result, so a change made in the database after that is not seen by this instance.
            if (!SharedDataLoaded)
            {
                using (SqlCommand comm = Connection.CreateCommand())
                {
                    comm.CommandText = StringTableLoader.GetString(163522);
                    // Convert.ToInt32 turns a null scalar, which is what an empty result gives,
                    // into 0, and then the flag is off.
                    int csv = Convert.ToInt32(comm.ExecuteScalar());
                    // Only the bit with value 2 is tested. For example, a stored 3 or 2 turns the
                    // flag on, while 1 or 4 leaves it off.
                    SharedDataEnabled = (csv & 2) > 0;
                }
                SharedDataLoaded = true;
            }

            return SharedDataEnabled;
        }

        /// <exclude/>
        protected virtual List<IUserObject> LoadCacheUsers()
        {
            List<IUserObject> users = new List<IUserObject>();
            UserSchema schema = ModelHelpers.GetSchema<UserSchema>(Context);
            {
                // Only the listed fields are read for each user. Any other user property read
                // later through cacheUsers must be in this scope.
                IScope scope = new Scope(new string[] { StringTableLoader.GetString(16879), StringTableLoader.GetString(163578), StringTableLoader.GetString(68003), StringTableLoader.GetString(163469), StringTableLoader.GetString(163480), StringTableLoader.GetString(163506), StringTableLoader.GetString(163415), StringTableLoader.GetString(163443), StringTableLoader.GetString(163348), StringTableLoader.GetString(163374), StringTableLoader.GetString(163278), StringTableLoader.GetString(16875), StringTableLoader.GetString(163300) });
                LogicalClause clause = new LogicalClause(StringTableLoader.GetString(39371));
                // Both clauses are built from the key schema to leave the Administrator and Public
                // keys out of the user list.
                clause.Clauses.Add(new UidKeyClause(StringTableLoader.GetString(18241), schema[StringTableLoader.GetString(16533)] as UidKeySchema, (schema[StringTableLoader.GetString(16533)] as UidKeySchema).CreateObject<UidKey>(a => a != UidKey.Administrator)));
                clause.Clauses.Add(new UidKeyClause(StringTableLoader.GetString(18241), schema[StringTableLoader.GetString(16533)] as UidKeySchema, (schema[StringTableLoader.GetString(16533)] as UidKeySchema).CreateObject<UidKey>(group => group != UidKey.Public)));

                using (var access = Context.CreateAccess<IUserSearcher>(null, StringTableLoader.GetString(16711)))
                {
                    // On a failed read the list stays empty, and every key method then offers no
                    // users.
                    if (access.Read(schema, scope, clause, 0))
                    {
                        users.AddRange(access.ToList());
                    }
                }
            }
            return users;
        }

        /// <exclude/>
        protected void AddUserKey(List<UidKey> l, IUserObject key)
        {
            // The key keeps the user's uid and carries the name field as its display text.
            UidKeyEx UidKeyEx = new UidKeyEx(key.Key.Uid, false, key.Property<IStringValue>(StringTableLoader.GetString(16875)).Value);
            l.Add(UidKeyEx);
        }

        /// <exclude/>
        protected void AddLoginUserKey(List<UidKey> l)
        {
            UidKeyEx UidKeyEx = new UidKeyEx(loginUser.Key.Uid, false, loginUser.Property<IStringValue>(StringTableLoader.GetString(16875)).Value);
            l.Add(UidKeyEx);
        }

        /// <exclude/>
        protected virtual IUserObject loginUser
        {
            get
            {
                // The login user is looked up once in cacheUsers and then reused. First() throws
                // InvalidOperationException when no cached user matches IsCurrentUser.
                if (CachedLoginUser == null)
                {
                    CachedLoginUser = cacheUsers.Where(IsCurrentUser).First();
                }
                return CachedLoginUser;
            }
        }

        /// <exclude/>
        protected List<IUserObject> cacheUsers
        {
            get
            {
                // Users are loaded on first access and kept for the life of this instance. Nothing
                // here clears the cache.
                if (cachedUsers == null)
                {
                    cachedUsers = LoadCacheUsers();
                }
                return cachedUsers;
            }
        }

        /// <exclude/>
        internal List<ISecGroupObject> GetGroupsForCurrentUser()
        {
            List<ISecGroupObject> userGroups = new List<ISecGroupObject>();
            foreach (ISecGroupObject group in cacheGroups)
            {
                // A group is kept only when its member list contains the current user id.
                if (!group.Property<UidKeyEnum>(StringTableLoader.GetString(29955)).Select(key => key.Uid).Contains(Context.CurrentUserId))
                    continue;

                userGroups.Add(group);
            }
            return userGroups;
        }

        /// <exclude/>
        protected virtual List<ISecGroupObject> LoadCacheGroups()
        {
            List<ISecGroupObject> groups = new List<ISecGroupObject>();
            SecGroupSchema schema = ModelHelpers.GetSchema<SecGroupSchema>(Context);
            {
                IScope scope = new Scope(new string[] { StringTableLoader.GetString(16879), StringTableLoader.GetString(16875) });
                ReadOption option = new ReadOption(0);
                // Groups are read in the order set here, and that order carries through to every
                // group list built from cacheGroups.
                option.AddFieldOrder(StringTableLoader.GetString(17891), StringTableLoader.GetString(89514));
                using (var access = Context.CreateAccess<ISecGroupSearcher>(null, StringTableLoader.GetString(16775)))
                {
                    if (access.Read(schema, scope, null, option))
                    {
                        groups.AddRange(access.ToList());
                    }
                }
            }
            
            // Maps each group uid to the list of users that name that group in their own group
            // property. It starts with room for 128 groups.
            Dictionary<string, UidKeyEnum> uidCache = new Dictionary<string, UidKeyEnum>(128);
            UidKeyEnumSchema enumSchema = schema[StringTableLoader.GetString(163647)] as UidKeyEnumSchema;
            
            foreach (IUserObject user in cacheUsers)
            {
                // Each user's group keys are walked, and a key for that user is added to the list
                // for each group.
                foreach (UidKey group in user.Property<UidKeyEnum>(StringTableLoader.GetString(61823)))
                {
                    UidKey newUser = enumSchema.Item.CreateObject<UidKey>(a => a.Uid == user.Key.Uid);
                    UidKeyEnum userList;
                    if (uidCache.TryGetValue(group.Uid, out userList))
                    {
                        userList.Add(newUser);
                    }
                    else
                    {
                        // The first user seen for a group creates that group's list. Later users
                        // are added to the same list.
                        userList = enumSchema.CreateObject<UidKeyEnum>(it => it.Add(newUser));
                        uidCache.Add(group.Uid, userList);
                    }
                }
            }
            
            foreach (ISecGroupObject group in groups)
            {
                UidKeyEnum item;
                // Groups that no cached user names get no members added here.
                if (uidCache.TryGetValue(group.Key.Uid, out item))
                {
                    group.Property<UidKeyEnum>(StringTableLoader.GetString(163647)).AddRange(item);
                }
            }

            return groups;
        }

        /// <exclude/>
        protected void AddGroupKey(List<UidKey> l, ISecGroupObject key)
        {
            // The group's display text is its name set between two string-table texts, which sets
            // group entries apart from user entries in the same list.
            UidKeyEx UidKeyEx = new UidKeyEx(key.Key.Uid, false, StringTableLoader.GetString(29525) + key.Property<IStringValue>(StringTableLoader.GetString(16875)).Value + StringTableLoader.GetString(29527));
            l.Add(UidKeyEx);
        }

        /// <exclude/>
        protected List<ISecGroupObject> cacheGroups
        {
            // Reading groups the first time also fills cacheUsers, because LoadCacheGroups walks
            // the users to rebuild membership.
            get
            {
                if (cachedGroups == null)
                {
                    cachedGroups = LoadCacheGroups();
                }

                return cachedGroups;
            }
        }

        /// <exclude/>
        public IEnumerable<string> ReadSAMLSigningAlgorithms()
        {
            // The sequence has one value and is produced only when it is enumerated.
            yield return StringTableLoader.GetString(163324);
        }

        /// <exclude/>
        public IEnumerable<string> ReadSAMLHTTPBindingType()
        {
            yield return StringTableLoader.GetString(163323);
        }

        /// <exclude/>
        public IEnumerable<IUdfOption> ReadUdfOptions(int typeId, IScope scope)
        {
            List<IUdfOption> returnItems = new List<IUdfOption>();
            UdfItemSchema schema = new UdfItemSchema(Context, new FieldCode(StringTableLoader.GetString(163213)), ClientType.Default, new UdfDefinitionRecord());
            Scope itemScope = new Scope();
            itemScope.SetScope(scope);
            // The field read under one name is added when the caller's scope holds the other name
            // and it is not already present.
            if (!itemScope.Contains(StringTableLoader.GetString(54373)) && scope.Contains(StringTableLoader.GetString(31508)))
            {
                itemScope.Add(StringTableLoader.GetString(54373));
            }

            // The sort field is always read, even if the caller did not ask for it.
            itemScope.Add(StringTableLoader.GetString(29677));

            using (var access = Context.CreateAccess<IUdfItemDefinitionSearcher>(null, StringTableLoader.GetString(866)))
            {
                if (access.Read(typeId, schema, itemScope, null, new ReadOption(0)))
                {
                    // Items are returned in ascending key order, whatever order the read returns
                    // them in.
                    foreach (IUdfItem item in access.ToList().OrderBy(it => it.Key.Value))
                    {
                        UdfStringEnumOption returnItem = new UdfStringEnumOption();
                        // Each property is set only when the caller's scope names it, so an item
                        // whose scope fields are all absent still yields an option with default
                        // values.
                        if (scope.Contains(StringTableLoader.GetString(16533)))
                        {
                            returnItem.Key = new StringItemKey(item.Key.Value);
                        }

                        // The display value is filled when either of the two scope names is
                        // present, and it is always read from the same field.
                        if (scope.Contains(StringTableLoader.GetString(31529)) || scope.Contains(StringTableLoader.GetString(16462)))
                        {
                            returnItem.DisplayValue = item.Property<IStringValue>(StringTableLoader.GetString(16462)).Value;
                        }

                        if (scope.Contains(StringTableLoader.GetString(29691)))
                        {
                            returnItem.Inactive = item.Property<IBooleanValue>(StringTableLoader.GetString(29691)).Value;
                        }

                        if (scope.Contains(StringTableLoader.GetString(29687)))
                        {
                            // The requesting user is stored as a uid key whose uid is the item's
                            // stored string.
                            returnItem.RequestedBy = schema[StringTableLoader.GetString(29687)].CreateObject<UidKey>(key => key.Uid == item.Property<IStringValue>(StringTableLoader.GetString(29687)).Value);
                        }

                        // This checks the caller's scope, not itemScope, so the sort value read
                        // for every item is copied only when the caller asked for it.
                        if (scope.Contains(StringTableLoader.GetString(29677)))
                        {
                            returnItem.SortValue = item.Property<IStringValue>(StringTableLoader.GetString(29677)).Value;
                        }

                        returnItems.Add(returnItem);
                    }
                }
            }

            return returnItems;
        }
}
