/*
 * Represents a team as an abstract data object with an editable name field, a team number and a
 * record id, and maps it to and from ITeam records and string keys. Reset, LoadFromTeam and
 * ResetKey change the team number and then call UpdateKey, so the shared m_key always follows
 * TeamNumber and the subclass's Type. SaveTo copies the fields back to an ITeam. The static
 * helpers build and parse keys without an instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using BridaTix;

namespace Valraria.Data
{
   public abstract class Team : MxAbObject
   {
        // The column of the team id, for an IN list of ids (the column Team_Id stands for).
        internal const string m_sPOpp_TeamId_Field = "Team_Id";

      internal Int32 TeamNumber;
      internal Int32 RecordId;
      public MxString Name;

      public Team()
      {
         RecordId = 1;
         bool v3 = false;
         // If Reset throws, the finally block disposes the base object before the exception leaves
         // the constructor.
         try
         {
            Reset();
            v3 = true;
         }
         finally
         {
            if (v3 == false)
               base.Dispose(true);
         }
      }

      private void ReleaseResources()
      {
      }

      public void Reset()
      {
         MxString v23 = Name;
         // Only the first call creates Name and adds it to FieldList, so calling Reset again
         // clears the value without adding a second field.
         if (v23 != null)
            v23.m_sValue = "";
         else
         {
            MxString v20 = Name = new MxString(StringLookup.coe(2801), populateFieldLabels ? StringLookup.coe(121481) : "", 0, 78, true);
            FieldList.Add(v20);
         }
         TeamNumber = 0;

         // UpdateKey runs after TeamNumber is zeroed, so the key's value becomes "0".
         UpdateKey();
      }

      [return: MarshalAs(UnmanagedType.U1)]
      internal bool LoadFromTeam(ITeam recip)
      {
         string v16 = recip.Name;
         Name.m_sValue = v16;

         TeamNumber = recip.Team_Id;
         UpdateKey();

         return true;
      }

      [return: MarshalAs(UnmanagedType.U1)]
      internal virtual bool SaveTo(ITeam recip, [MarshalAs(UnmanagedType.U1)] bool AnInsert, ref bool HasChanges)
      {
         // HasChanges starts false on every call, so it reports only changes detected in this
         // call.
         HasChanges = false;
         if (!AnInsert)
         {
            Int32 v26 = TeamNumber;
            // An update with no team number returns false before anything is written to recip.
            if (v26 == 0)
               return false;
            if (FieldPublicEqual(recip.Team_Id, v26, ref HasChanges))
               recip.Team_Id = TeamNumber;
         }

         // Type and RecordId are assigned without a comparison, so they never set HasChanges here.
         recip.Team_Type = Type;
         recip.Rec_Id = RecordId;
         string v24 = Name.m_sValue;
         if (FieldPublicEqual(recip.Name, v24, ref HasChanges))
            recip.Name = Name.m_sValue;
         return true;
      }

      internal void UpdateKey()
      {
         Int32 v12 = Type;
         // Type 0 selects one object name and any other value selects the other, including the
         // base class's -1.
         if (v12 == 0)
            m_key.ObjectName = StringLookup.coe(51691);
         else
            m_key.ObjectName = StringLookup.coe(121495);

         Int32 v13 = TeamNumber;
         // For example, TeamNumber 42 gives the key value "42".
         m_key.Value = v13.ToString();
      }

      internal static string BuildKey(Int32 AnId, Int32 Type)
      {
         MxKey v3 = new MxKey();
         if (Type == 0)
            v3.ObjectName = StringLookup.coe(51691);
         else
            v3.ObjectName = StringLookup.coe(121495);
         
         v3.Value = AnId.ToString();
         string v12 = v3.ToString();
         if (v3 != null)
            ((IDisposable)v3).Dispose();
         
         return v12;
      }

      internal void FillFromKey(ref ITeam teamp)
      {
         FillFromKeyString(ref teamp, m_key.ToString());
      }

      internal static void FillFromKeyString(ref ITeam teamp, String teamKey)
      {
         MxKey v3 = new MxKey(teamKey);
         // Either object name is accepted; any other throws MxKeyTypeException, and a value that
         // is not an integer makes Convert.ToInt32 throw.
         bool v5 = v3.IsForObject(StringLookup.coe(121495));
         if (v5 == false)
         {
            if (v3.IsForObject(StringLookup.coe(51691)) == false)
               throw new MxKeyTypeException(teamKey);
         }

         Int32 v15 = Convert.ToInt32(v3.Value);
         // Only Team_Id is written to teamp; its other members are left as they were.
         teamp.Team_Id = v15;
      }

      public override void ResetKey(String sKey)
      {
         MxKey v3 = new MxKey(sKey);
         bool v5 = v3.IsForObject(StringLookup.coe(51691));
         if (v5 == false)
         {
            if (v3.IsForObject(StringLookup.coe(121495)) == false)
               throw new MxKeyTypeException(sKey);
            else
               TeamNumber = Convert.ToInt32(v3.Value);
         }
         else
            TeamNumber = Convert.ToInt32(v3.Value);
         
         // The key is rebuilt from Type, so its object name can differ from the one in sKey.
         UpdateKey();
      }

      public static Int32 ConvertToTeamId(string teamKey)
      {
         MxKey v3 = new MxKey(teamKey);
         bool v5 = v3.IsForObject(StringLookup.coe(51691));
         if (v5 == false)
         {
            if (v3.IsForObject(StringLookup.coe(121495)) == false)
               throw new MxKeyTypeException(teamKey);
         }

         Int32 v15 = Convert.ToInt32(v3.Value);
         if (v3 != null)
            ((IDisposable)v3).Dispose();

         return v15;
      }

      public static string ConvertToTeamKey(Int32 teamId)
      {
         MxKey v3 = new MxKey();
         // The object name is always the one used for Type 0, whatever the team's actual Type.
         v3.ObjectName = StringLookup.coe(51691);
         v3.Value = teamId.ToString();
         string v4 = v3.ToString();
         return v4;
      }

      public virtual Int32 Type
      {
         get { return -1; }
      }

      public virtual Int32 TeamId
      {
         get { return TeamNumber; }
      }

      public override string ToString()
      {
         return Name.m_sValue;
      }

      [HandleProcessCorruptedStateExceptions]
      protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
      {
         // ReleaseResources does nothing; the finally block makes sure base disposal runs even if
         // it throws.
         if (disposing)
         {
            try
            {
               ReleaseResources();
            }
            finally
            {
               base.Dispose(true);
            }
         }
         else
            base.Dispose(false);
      }
   }
}
