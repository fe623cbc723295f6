/*
 * Holds per-user appointment permission results: flags inherited from SecStatusField plus an
 * update-users flag, a private flag and the list of users allowed to update. Update fills them
 * from an ApptSecHandler and a security descriptor, only for field codes in the given scope, and
 * GetHashCode folds in whichever of the extra fields are present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valraria.Model.Security;

namespace Valraria.Model
{
  public class ApptSecStatusField : SecStatusField
  {
    public ApptSecStatusField(SecStatusSchema sch): base(sch)
    {}

    /// <summary>
    /// Gets flag indicating if user can update appointments.
    /// </summary>
    /// <value><see langword="true"/> if user can udate appointments; otherwise <see langword="false"/>.</value>
    public bool CanUpdateUser
    {
      get
      {
        // An absent value reads as false instead of reading an empty stored flag.
        if(!HasPropertyValue("can_update_users"))
          return false; 
        return Property<BooleanFieldValue>("can_update_users").Value;
      }
      
      protected set
      {
        Property<BooleanFieldValue>("can_update_users").Value = value;
      }
    }
    
    /// <summary>
    /// Gets list of users having write access to an appointment.
    /// </summary>
    /// <value>List of users UIDs.</value>
    public IEnumerable<UidKey> CanUpdateUsers
    {
      get { return updateUsers; }
    }
    
    public bool Private
    {
      get
      {
        if(!HasPropertyValue("private"))
          return false; 
        return Property<BooleanFieldValue>("private").Value;
      }
      
      protected set
      {
        Property<BooleanFieldValue>("private").Value = value;
      }
    }     

    public void Update(ApptSecHandler sh, string uidMaster, IApptSecDescriptor sd, IScope scope)
    {
      foreach(string fi in scope.GetScope()) {
        // Codes are matched case-insensitively; unknown codes are ignored.
        switch(fi.ToLower()) {
          case "can_read":  CanRead     = sh.CanRead(sd);     continue;
          case "can_edit":  CanUpdate   = sh.CanUpdate(sd);   continue;
          case "can_edit_users":
            IEnumerable<string> g = sh.CanUpdateUsers(sd);
            // True only when uidMaster is among the users the handler allows to update; a null
            // list gives false.
            if(g != null)
              CanUpdateUser = g.Contains(uidMaster);
            else
              CanUpdateUser = false;
            continue;
          case "update_users":
            IEnumerable<string> u = sh.CanUpdateUsers(sd);
            // The list is rebuilt each time, so stale entries never survive an update.
            updateUsers.Clear();
            if(u != null)
              updateUsers.AddRange(u.Select(x => new UidKey(x, false)));
            continue;
          case "can_delete": CanDelete = sh.CanDelete(sd);  continue;  
          case "private":    Private   = sd.Private;        continue;
        }
      }
    }
    
    public override int GetHashCode()
    {
      // Each present field multiplies the running hash by 31 and adds its own hash, so the order
      // of update_users entries affects the result.
      int hash = base.GetHashCode();
      if(HasProperty("can_edit_users"))
        hash = (hash * 31) + CanUpdateUser.GetHashCode();
      if(HasProperty("update_users"))
        updateUsers.ForEach(x=> hash = (hash * 31) + x.GetHashCode());
      if(HasProperty("private"))
        hash = (hash * 31) + Private.GetHashCode();
      return hash;
    }

    protected   List<UidKey>                    updateUsers = new List<UidKey>();
  }
}
