using System;

using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;

/// <summary>
///  Provides an implementation of the ITaskAccess interface.
/// </summary>
class TaskAccess2 : TaskMapper, ITaskAccess
{
    /// <summary>
    /// Cached Valraria datalayer object.
    /// </summary>
    protected Valraria.Data.Task CurrentTask;


    /// <summary>
    /// C'tor
    /// </summary>
    public TaskAccess2(AccessContext c, Action<ITaskAccess> d)
        : base(c)
    {
        // The optional callback runs after the base is built, so it can configure the fully
        // constructed accessor.
        if (d != null) d(this);
    }



    // ---------------------------------------------------------
    //   Call implementations
    // ---------------------------------------------------------

    #region ITaskAccess Members

    /// <summary>
    /// Reads the object from Valraria.
    /// </summary>
    /// <param name="o">TaskObject data will be written to.</param>
    /// <param name="scope">Fields to read.</param>
    /// <param name="key">Task key to read using.</param>
    public ErrorCode Read
        (ITaskObject o, IScope scope, TaskKey key)
    {
        TaskList tlist;
        try
        {
            tlist = TaskAccessInstance.ReadList(MxSearchString.MakeKEY(key.Value));
        }
        catch (Exception x)
        {
            throw new DataLayerException(
                ErrorCode.ReadFailValrariaDataLayer, o.Schema, x);
        }

        // A null list and an empty list both mean no match and return ObjectNotFound instead of
        // throwing.
        if (tlist != null)
        {
            if (tlist.Count > 0)
            {

                // A task the user may not read is reported as not found rather than denied, so its
                // existence is not revealed.
                if (!securityHandler.CanRead(tlist[0].GetSecDescriptor()))
                    throw new ObjectNotFoundException(
                        StringTableLoader.GetString(50227), key);

                // The key is reset only after the read check passes, so a denied read leaves the
                // object untouched.
                o.ResetKey(key);
                FillTaskObject(tlist[0], scope, o);
            }
            else return ErrorCode.ObjectNotFound;
        }
        else return ErrorCode.ObjectNotFound;

        return ErrorCode.Ok;
    }


    /// <summary>
    /// Creates the object in Valraria.
    /// </summary>
    /// <param name="o">Task with data to write to Valraria.</param>
    /// <param name="scope">Fields to write.</param>
    /// <returns>Boolean.</returns>
    public bool Create(ITaskObject o, IScope scope)
    {
        string eString = null;
        if (!o.Schema.Validate(o, ref eString))
            throw new ObjectValidationException(
                ErrorCode.CreateValidationFail,
                StringTableLoader.GetString(50227),
                eString);

        // Create rights are checked against a descriptor built from the user key in the incoming
        // object, before any data-layer object exists.
        if (!securityHandler.CanCreate(
                new ValrariaDataTaskExtensions.SecDescriptor(
                    ((IMultiValue)o)
                    .Property<UidKey>(StringTableLoader.GetString(29366)).Uid)))
            throw new MxAccessDeniedException(
                ErrorCode.CreateAccessDenied, o.Schema);

        // Determine which attachment to use based on the 
        // properties that were filled in.
        string regardingItemType =
            GetParentKey(o as TaskObject,
                StringTableLoader.GetString(53030),
                StringTableLoader.GetString(31820));

        // Empty strings mark "no key"; the branches below compare against String.Empty, so these
        // must not start as null.
        string abKey = String.Empty;
        string leadKey = String.Empty;

        // A direct key property wins; the key of the attached object is used only when the direct
        // key has no value.
        if (((IMultiValue)o).Property<AbEntryKey>(StringTableLoader.GetString(16485)).HasValue)
            abKey = ((IMultiValue)o).Property<AbEntryKey>(StringTableLoader.GetString(16485)).Value;
        else if (((IMultiValue)o).Property<IAbEntryObject>(StringTableLoader.GetString(16642)).Key.HasValue)
            abKey = ((IMultiValue)o).Property<IAbEntryObject>(StringTableLoader.GetString(16642)).Key.Value;

        if (((IMultiValue)o).Property<LeadKey>(StringTableLoader.GetString(64356)).HasValue)
            leadKey = ((IMultiValue)o).Property<LeadKey>(StringTableLoader.GetString(64356)).Value;
        else if (((IMultiValue)o).Property<ILeadObject>(StringTableLoader.GetString(16684)).Key.HasValue)
            leadKey = ((IMultiValue)o).Property<ILeadObject>(StringTableLoader.GetString(16684)).Key.Value;

        // A regarding item needs an address-book key and no lead key; any other combination fails
        // validation.
        if (!String.IsNullOrEmpty(regardingItemType))
        {
            if (String.IsNullOrEmpty(abKey) ||
                !String.IsNullOrEmpty(leadKey))
            {
                throw new ObjectValidationException(
                    ErrorCode.CreateValidationFail, o.Schema, eString);
            }
            CurrentTask = new Valraria.Data.Task(
                regardingItemType, abKey);
        }
        else if (abKey != String.Empty)
        {
            // An address-book key and a lead key together are rejected, since a task takes only
            // one attachment.
            if (!String.IsNullOrEmpty(leadKey))
            {
                throw new ObjectValidationException(
                    ErrorCode.CreateValidationFail, o.Schema, eString);
            }
            CurrentTask = new Valraria.Data.Task(abKey);
        }
        else if (leadKey != String.Empty)
        {
            CurrentTask = new Valraria.Data.Task(leadKey);
        }
        else
        {
            CurrentTask = new Valraria.Data.Task();
        }

        // Defaults are set before MapToTask so that mapped fields from the scope can override
        // them.
        CurrentTask.LeadMinutes.Value = 10;
        CurrentTask.Alarm.Value = 0;

        MapToTask(o, scope, CurrentTask);
        try
        {
            // Any data-layer failure is wrapped so callers see a single exception type carrying
            // the create error code.
            TaskAccessInstance.Insert(CurrentTask);
        }
        catch (Exception x)
        {
            throw new DataLayerException(
                ErrorCode.CreateFailValrariaDataLayer, o.Schema, x);
        }

        // Key is not there until after Insert() is called
        if (!o.Key.TryParse(CurrentTask.Key))
            throw new InvalidKeyException();
        
        //
        // Now read in the object we just created for correct values.
        //
        FillTaskObject(CurrentTask, scope, o);
        // Filling from CurrentTask after Insert returns the key and any values the data layer
        // assigned.
        return true;
    }


    /// <summary>
    /// Reads a task from Valraria by key.
    /// </summary>
    /// <param name="c">Task key.</param>
    /// <param name="o">TaskObject to read into.</param>
    /// <returns>Boolean.</returns>
    protected bool TryLoadTask(string c, ITaskObject o)
    {
        TaskList tlist;
        try
        {
            tlist = TaskAccessInstance.ReadList(MxSearchString.MakeKEY(c));
        }
        catch (Exception x)
        {
            throw new DataLayerException(
                ErrorCode.ReadFailValrariaDataLayer, o.Schema, x);
        }

        if (tlist != null)
        {
            if (tlist.Count > 0)
            {

                // An unreadable task looks the same as a missing one, so Update and Delete report
                // not found.
                if (!securityHandler.CanRead(tlist[0].GetSecDescriptor()))
                    return false;

                // CurrentTask is set only on success; on false it keeps whatever was loaded
                // before.
                CurrentTask = tlist[0];
            }
            else return false;
        }
        else return false;
        return true;
    }


    /// <summary>
    /// Updates an existing task in Valraria.
    /// </summary>
    /// <param name="o">TaskObject to update with.</param>
    /// <param name="scope">Fields to update.</param>
    /// <returns>Boolean.</returns>
    public bool Update(ITaskObject o, IScope scope)
    {
        string eString = null;
        if (!o.Schema.Validate(o, ref eString))
            throw new ObjectValidationException(
                ErrorCode.UpdateValidationFail, 
                o.Schema, eString, o.Key);

        // Loading first means updates only touch existing tasks the user may read.
        if (!TryLoadTask(o.Key.Value, o))
            throw new ObjectNotFoundException(o.Schema, o.Key);

        if (!securityHandler.CanUpdate(CurrentTask.GetSecDescriptor()))
            throw new MxAccessDeniedException(
                ErrorCode.UpdateAccessDenied, o.Schema, o.Key);
        
        MapToTask(o, scope, CurrentTask);

        // Update rights are also checked after mapping, so the descriptor reflects the new owner;
        // changing to an owner the user cannot update is refused.
        if (!securityHandler.CanUpdate(CurrentTask.GetSecDescriptor()))
            throw new MxAccessDeniedException(
                ErrorCode.UpdateAccessDenied, o.Schema, o.Key);

        try
        {
            TaskAccessInstance.Update(CurrentTask);
        }
        catch (Exception x)
        {
            throw new DataLayerException(
                ErrorCode.UpdateFailValrariaDataLayer, o.Schema, x);
        }

        // Load in the new version of the object to write to 'o'
        FillTaskObject(CurrentTask, scope, o);
        return true;
    }


    /// <summary>
    /// Deletes an existing task from Valraria.
    /// </summary>
    /// <param name="o">TaskObject to delete.</param>
    public void Delete(ITaskObject o)
    {
        // Delete needs read rights through the load and delete rights on the loaded task.
        if (!TryLoadTask(o.Key.Value, o))
            throw new ObjectNotFoundException(o.Schema, o.Key);
        
        if (!securityHandler.CanDelete(CurrentTask.GetSecDescriptor()))
            throw new MxAccessDeniedException(
                ErrorCode.DeleteAccessDenied, o.Schema, o.Key);

        try
        {
            // Deletion is by the caller's key, the same key the task was just loaded with.
            TaskAccessInstance.Delete(o.Key.Value);
        }
        catch (Exception x)
        {
            throw new DataLayerException(
                ErrorCode.DeleteFailValrariaDataLayer, o.Schema, x);
        }
    }


    #endregion
    #region Disposable Objects


    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }


    #endregion
}
