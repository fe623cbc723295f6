/*
 * Reads and writes resource records through one COM resources object that the host creates, using
 * the record types 1, 2 and 3 that the user, location and resource methods below pass in. Each
 * data operation clears that shared object and sets Record_Type, plus Resource_Id for a
 * single-record lookup. It then calls Select and moves values through Resource.LoadFromRecord or
 * SaveToRecord, ending the selection when Select matched. COM exceptions become
 * MxMaAccessComException. Since all methods share the object's state, calls must not overlap, and
 * none may follow Dispose, which clears and releases it.
 */
using BridaTix;
using System;
using System.Linq;

namespace Valraria.Data
{
    public class ResourceAccess : MxAbAccess
    {
        /// <summary>
        /// The single record object every method reuses; search fields and the open selection stay
        /// on it between calls, so each operation clears it before setting its own criteria.
        /// </summary>
        private BridaTix.IResources m_pResources;

        #region constructora and destructor

        /// <summary>
        /// InitAbFields runs before CreateObject, and both use the same host and login string.
        /// </summary>
        public ResourceAccess(BridaTix.IMaHost maHost, string loginString)
        {
            //
            // .ctor
            // 
            bool bObjectInitSucceded = false;

            try
            {
                //
                // init ab fields and props, dispose on fail
                //
                InitAbFields(ref maHost, loginString);


                m_pResources = maHost.CreateObject(StringLookup.coe(7637), loginString) as BridaTix.IResources;

                //
                // set success flag
                //
                bObjectInitSucceded = true;
            }
            finally
            {
                // The flag is set only after both steps finish, so an exception from InitAbFields
                // or CreateObject leaves it false and the base part is disposed before the
                // exception goes on to the caller.
                if (!bObjectInitSucceded)
                    base.Dispose(true);
            }
        }

        #endregion

        #region private members

        /// <summary>
        /// The prefix follows recType: 2 and 3 each have their own, and any other value, including
        /// 1, gets the default one.
        /// </summary>
        private string GenerateResourceId(int recType)
        {
            //
            // auto-generate ID from the record type, the current date and time and a random number
            //
            string resourceType;
            string nowdatetime;
            string nowdate;
            int nowtime;
            int nowdateValue;
            int randomHEC;

            switch (recType)
            {
                case 2:
                    resourceType = StringLookup.coe(80881);
                    break;
                case 3:
                    resourceType = StringLookup.coe(80883);
                    break;
                default:
                    resourceType = StringLookup.coe(80885);
                    break;

            }

            // Now is read once so the date and time strings come from the same instant; two reads
            // could fall on either side of midnight.
            DateTime nowdatedatetime = System.DateTime.Now;
            nowdatetime = nowdatedatetime.ToString(StringLookup.coe(80887));
            nowdate = nowdatedatetime.ToString(StringLookup.coe(80891));
            randomHEC = MxObject.GetRandom(0, 255);
            // Int32.Parse needs both formatted strings to be plain integers within Int32 range;
            // otherwise it throws.
            nowtime = Int32.Parse(nowdatetime);
            nowdateValue = Int32.Parse(nowdate);
            // The format string receives four values in this order: the type prefix, the parsed
            // time, the parsed date and the random number from GetRandom(0, 255).
            return string.Format(StringLookup.coe(80770), resourceType, nowtime, nowdateValue, randomHEC);
        }

        /// <summary>
        /// Returns an empty list, never null, when nothing matches. Records whose LoadFromRecord returns
        /// false are left out. COM errors are rethrown carrying only the original exception's text.
        /// </summary>
        internal ResourceList GetResourcesByType(int recType)
        {
            // Only Record_Type is set as a criterion here, so Select(0) may match many records,
            // while the single-record methods also set Resource_Id and call Select(1).
            try
            {
                ResourceList list = new ResourceList();

                //
                // clear all fields
                //
                this.m_pResources.Clear();



                //
                // set record type to search
                //
                this.m_pResources.Record_Type = recType;

                //
                // select all records of the given type
                //
                if (this.m_pResources.Select(0))
                {
                    //
                    // read all values into Resource objects
                    //
                    do
                    {
                        // A new Resource is made for each record because the list keeps a
                        // reference to every item it adds.
                        Resource item = new Resource();

                        // The do-while reads the record Select made current before GetNext moves
                        // on, so the first match is not skipped.
                        if (item.LoadFromRecord(this.m_pResources))
                            list.Add(item);

                    } while (this.m_pResources.GetNext());

                    //
                    // free index resources
                    //
                    m_pResources.EndSelect();
                }



                return list;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                throw new MxMaAccessComException(ex.ToString());
            }
        }

        /// <summary>
        /// Type 1 is the record type that UpdateUser, InsertUser and DeleteUser write.
        /// </summary>
        internal ResourceList GetUserList()
        {
            return GetResourcesByType(1);
        }

        #endregion

        #region public members
        public Resource GetResource(string resKey)
        {
            // The key is reduced by Resource.ExtractKeyValue and searched as type 3, the type
            // InsertResource writes.
            return FindResourceByKey(Resource.ExtractKeyValue(resKey), 3);
        }

        #endregion

        /// <summary>
        /// Returns null when Select(1) finds no record. A matched record yields a Resource whatever
        /// LoadFromRecord returns, unlike GetResourcesByType, which drops such records.
        /// </summary>
        internal Resource FindResourceByKey(string resID, int resType)
        {
            try
            {
                Resource item = null;

                //
                // clear all fields
                //
                this.m_pResources.Clear();



                //
                // set record type and id to search
                //
                this.m_pResources.Record_Type = resType;
                // resID is matched as given; the user callers uppercase it first, while location
                // and resource callers pass the ExtractKeyValue result unchanged.
                m_pResources.Resource_Id = resID;

                //
                // select the only record with this id
                //
                if (this.m_pResources.Select(1))
                {
                    //
                    // read all values into Resource object
                    //
                    item = new Resource();
                    bool result = item.LoadFromRecord(this.m_pResources);

                    //
                    // free index resources
                    //
                    m_pResources.EndSelect();
                }

                return item;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                throw new MxMaAccessComException(ex.ToString());
            }
        }

        /// <summary>
        /// Only Name is filled in. Update inserts the user instead when no type 1 record has this
        /// uppercased ID.
        /// </summary>
        internal void UpdateUser(string userKey, string mxDisPlayName)
        {
            Resource resource = new Resource();
            resource.m_Id = User.GetUserIdFromKey(userKey).ToUpper();
            resource.m_ResType = 1;
            resource.Name.m_sValue = mxDisPlayName;
            Update(resource);
        }

        internal void InsertUser(string userKey, string mxDisPlayName)
        {
            Resource resource = new Resource();
            resource.m_Id = User.GetUserIdFromKey(userKey).ToUpper();
            resource.m_ResType = 1;
            resource.Name.m_sValue = mxDisPlayName;
            Insert(resource);
        }

        /// <summary>
        /// Only the ID and type are needed, because Delete finds the record by exactly these two
        /// values.
        /// </summary>
        internal void DeleteUser(string userKey)
        {
            Resource resource = new Resource();
            resource.m_Id = User.GetUserIdFromKey(userKey).ToUpper();
            resource.m_ResType = 1;
            Delete(resource);

        }

        /// <summary>
        /// Clear sits in a try so base.Dispose(true) still runs if clearing or releasing the COM
        /// object throws; the false path leaves m_pResources untouched.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    Clear();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
        private void Clear()
        {
            m_pResources.Clear();
            // The field keeps its reference after release, so any later call on this instance
            // reaches a released COM object.
            MxAccess.ReleaseComObject(m_pResources);
        }

        /// <summary>
        /// SaveToRecord returning false raises MxSaveObjectPropsException. An engine refusal raises
        /// MxMaAccessInsertException with the engine's last event text.
        /// </summary>
        public void Insert(Resource resource)
        {
            // Insert ignores the useID value that SaveToRecord sets; only Update acts on it.
            bool useID = false;

            try
            {
                //
                // clear all fields
                //
                this.m_pResources.Clear();

                //
                // write all validated props into Resource object
                //

                if (resource.SaveToRecord(this.m_pResources, true, ref useID))
                {
                    //
                    // insert resource, if succeded read back all values
                    // modified by Insert method like creator id, created date ect..
                    //
                    if (!this.m_pResources.Insert())
                        throw new MxMaAccessInsertException(m_pResources.GetLastEventDesc());


                    // The reload takes the values the engine filled in during Insert; its return
                    // value is not checked.
                    resource.LoadFromRecord(this.m_pResources);
                }
                else
                {
                    throw new MxSaveObjectPropsException();
                }
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                throw new MxMaAccessComException(ex.ToString());
            }
        }

        /// <summary>
        /// When no record has this ID and type, the method returns without deleting anything and
        /// without raising.
        /// </summary>
        public void Delete(Resource resource)
        {
            try
            {
                //
                // clear all fields
                //
                this.m_pResources.Clear();

                //
                // set id and record type of the resource to delete
                //
                m_pResources.Resource_Id = resource.m_Id;



                m_pResources.Record_Type = resource.m_ResType;

                //
                // is selected ??
                //
                if (m_pResources.Select(1))
                {
                    //
                    // dellete current resource record
                    // 
                    if (!this.m_pResources.Delete())
                        throw new MxMaAccessDeleteException(m_pResources.GetLastEventDesc());
                    // EndSelect is reached only after Delete has succeeded.
                    m_pResources.EndSelect();
                }
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                throw new MxMaAccessComException(ex.ToString());
            }
        }

        /// <summary>
        /// Acts as an upsert: when no record matches this ID and type, the resource is inserted
        /// instead. An existing record is written only when SaveToRecord sets useID; otherwise it
        /// stays unchanged and the selection is just ended.
        /// </summary>
        public void Update(Resource resource)
        {
            try
            {
                //
                // clear all fields
                //
                m_pResources.Clear();

                // 
                // is it valid record?
                //
                m_pResources.Resource_Id = resource.m_Id;
                m_pResources.Record_Type = resource.m_ResType;

                // The same ID and type pair that FindResourceByKey uses decides between updating
                // and inserting.
                if (m_pResources.Select(1))
                {
                    bool useID = false;

                    if (resource.SaveToRecord(this.m_pResources, true, ref useID))
                    {
                        if (useID)
                        {
                            // Update acts on the record Select made current, with the fields
                            // SaveToRecord has just written onto it.
                            if (!this.m_pResources.Update())
                                throw new MxMaAccessUpdateException(m_pResources.GetLastEventDesc());

                            resource.LoadFromRecord(this.m_pResources);
                        }
                    }

                    m_pResources.EndSelect();
                }
                else
                {
                    // Insert clears the record object again before SaveToRecord, so the search
                    // fields set above do not carry into the new record.
                    Insert(resource);
                }
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                throw new MxMaAccessComException(ex.ToString());
            }
        }

        public void InsertLocation(string locationName)
        {
            Resource item = new Resource();
            // The same number, 2, goes to GenerateResourceId and to m_ResType, which keeps the ID
            // prefix and the stored type in step; InsertResource does the same with 3.
            item.m_Id = GenerateResourceId(2);
            item.m_ResType = 2;
            item.Name.m_sValue = locationName;
            Insert(item);
        }

        public void InsertResource(string resourceName)
        {
            Resource item = new Resource();
            item.m_Id = GenerateResourceId(3);
            item.m_ResType = 3;
            item.Name.m_sValue = resourceName;
            Insert(item);
        }

        public Resource GetLocation(string locKey)
        {
            // Locations are looked up as type 2, the type InsertLocation and GetLocationList use.
            return FindResourceByKey(Resource.ExtractKeyValue(locKey), 2);
        }

        public ResourceList GetLocationList()
        {
            return GetResourcesByType(2);
        }

        public ResourceList GetRecourseList()
        {
            return GetResourcesByType(3);
        }

        public string GetUserDisplayName(string userKey)
        {
            // The user ID is extracted and uppercased both for the lookup and for userId, so the
            // two are always the same value.
            Resource item = this.FindResourceByKey(User.GetUserIdFromKey(userKey).ToUpper(), 1);
            string userId = User.GetUserIdFromKey(userKey).ToUpper();

            if (item is null)
            {
                // When no user record exists, an ID with this prefix is looked up as a system
                // group; if Select(1) finds it, the group name is formatted into the result. Any
                // other unmatched ID is returned uppercased.
                if (userId.StartsWith(StringLookup.coe(23067)))
                {
                    // A new group object is created for each call and released below once the
                    // lookup is done.
                    ISysGroups group = this.m_pMaHost.CreateObject(StringLookup.coe(57240), m_sLoginString) as ISysGroups;
                    group.Clear();
                    group.Group_Id = userId;
                    if (group.Select(1))
                    {
                        userId = string.Format(StringLookup.coe(51093), group.Name);
                        group.EndSelect();
                    }
                    MxAccess.ReleaseComObject(group);
                }
                return userId;
            }
            else
            {
                // A record with an empty or null Name falls back to the uppercased ID.
                return string.IsNullOrEmpty(item.Name.m_sValue) ? userId : item.Name.m_sValue;
            }
        }

        public string GetUserDisplayNameById(string userId)
        {
            // The lookup uses the uppercased ID, but userId itself is uppercased only when no
            // record is found.
            Resource item = this.FindResourceByKey(userId.ToUpper(), 1);

            if (item is null)
            {
                userId = userId.ToUpper();
                if (userId.StartsWith(StringLookup.coe(23067)))
                {
                    ISysGroups group = this.m_pMaHost.CreateObject(StringLookup.coe(57240), m_sLoginString) as ISysGroups;
                    group.Clear();
                    group.Group_Id = userId;
                    if (group.Select(1))
                    {
                        userId = string.Format(StringLookup.coe(51093), group.Name);
                        group.EndSelect();
                    }
                    MxAccess.ReleaseComObject(group);
                }
                return userId;
            }
            else
            {
                // For input "abc" and a matched record with an empty Name, this returns "abc", not
                // "ABC", because the uppercasing above runs only in the not-found branch.
                return string.IsNullOrEmpty(item.Name.m_sValue) ? userId : item.Name.m_sValue;
            }
        }
    }
}
