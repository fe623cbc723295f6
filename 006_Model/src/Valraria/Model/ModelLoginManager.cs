using System;
using System.Collections.Generic;
using System.Linq;

using Valraria.Authentication;
using Valraria.Data;

namespace Valraria.Model
{
   /// <summary>
   /// The helper class for claiming and caching address book masters per login.
   /// </summary>
   public class ModelLoginManager
   {
      /// <summary>
      /// Creates the AddressBook support according to the given login string and address book key. 
      /// </summary>
      /// <param name="LoginString">The login string of a Valraria user.</param>
      /// <param name="AddressBookKey">The key of the address book which is to be operated on.</param>
      /// <returns>A <see cref="AddressBookMaster"/> object for operating on the address book 
      /// which may correspond to the given key.</returns>
      public static AddressBookMaster GetAddressBookMaster(string LoginString, string AddressBookKey)
      {
         AddressBookMaster abMaster;

         // The claim runs inside the pushed activation context, and the context is popped before
         // the caller uses the master. The context is popped even when the claim throws.
         IntPtr activationCookie = RegFreeCOM.PushActivationContext();
         try
         {
            abMaster = ClaimAddressBookMaster(LoginString, AddressBookKey);
         }
         finally
         {
            RegFreeCOM.PopActivationContext(activationCookie);
         }

         // Time zone conversion is turned off on every call, both for a new master and for a
         // cached one.
         abMaster.EnableTimeZoneConversion(false);
         return abMaster;
      }

      static Dictionary<string, object> mLoginInstances = new Dictionary<string, object>();

      //This mechanism ensures address book master is free from dead session on one hand and prevents too many addressbookmaster issues on the Valraria Access manager (MA control) side.
      static int mMaxAddressBookMasters = 200;
      /// <summary>
      /// A claim adds 1 to the purge counter and a store adds 5, so with a limit of 200 a purge
      /// runs, for example, after 200 cache hits or after about 33 new masters.
      /// </summary>
      static int mSessionAdjustment = 1;
      static int mSessionDuration = 5;
      internal class CachedAddressBook
      {
         internal static int expiryMinutes = 5;
         public CachedAddressBook(AddressBookMaster master)
         {
            this.master = master;
            lastAccessUtc = DateTime.UtcNow;
         }

         internal bool IsExpired()
         {
            TimeSpan timeDiff = DateTime.UtcNow - lastAccessUtc;
            // Entries expire once they have been idle more than expiryMinutes (5) since they were
            // created or last touched.
            if (timeDiff.TotalMinutes <= expiryMinutes)
               return false;
            return true;
         }

         internal void Touch()
         {
            lastAccessUtc = DateTime.UtcNow;
         }
         internal AddressBookMaster master;
         internal DateTime lastAccessUtc;
      }

      static Dictionary<string, CachedAddressBook> mAddressBookMasters = new Dictionary<string, CachedAddressBook>();

      static int mIterNumber = 0;
      static object mLock = new object();

      private static AddressBookMaster ClaimAddressBookMaster(string LoginString, string AddressBookKey)
      {
         // The counter advances before the lookup, so an entry can be purged just before it would
         // have been used.
         EmptyCache(mSessionAdjustment);

         AddressBookMaster masterTemp = null;
         //here we use stored login string because it scopes the 
         //addressbookmaster to a specific user and avoid all addressbookmaster
         //unnecessarily living for the valraria user when there is no further use
         //of the current session.
         lock (mAddressBookMasters)
         {
            // The cache is keyed by login string; AddressBookKey only matters when a new master is
            // made.
            if (mAddressBookMasters.ContainsKey(LoginString))
            {
               CachedAddressBook addressStruct = mAddressBookMasters[LoginString];
               addressStruct.Touch();
               masterTemp = addressStruct.master;
            }
         }
         if (masterTemp == null)
         {
            // Built outside the lock, so two threads may each create a master;
            // StoreAddressBookMaster keeps the first one, and this call still returns its own.
            masterTemp = new AddressBookMaster(AddressBookKey);
            StoreAddressBookMaster(LoginString, masterTemp);
         }
         return masterTemp;
      }

      /// <summary>
      /// Store the AddressBookMaster corresponding to specific LoginString.
      /// </summary>
      /// <param name="loginString">Client specific LoginString</param>
      public static void StoreAddressBookMaster(string loginString, AddressBookMaster abMaster)
      {
         EmptyCache(mSessionDuration);

         lock (mAddressBookMasters)
         {
            // An existing entry is neither replaced nor touched.
            if (!mAddressBookMasters.ContainsKey(loginString))
            {
               mAddressBookMasters.Add(loginString, new CachedAddressBook(abMaster));
            }
         }
      }

      private static void EmptyCache(int mDecrementSessionAdjustment)
      {
         bool purge = false;

         object tempLock = mLock;

         lock (tempLock)
         {
            mIterNumber += mDecrementSessionAdjustment;
            // Reaching the limit resets the counter to 0, so at most one purge happens per 200
            // counted units.
            if (mIterNumber >= mMaxAddressBookMasters)
            {
               mIterNumber = 0;
               purge = true;
            }
         }

         if (!purge) return;

         lock (mAddressBookMasters)
         {
            // Keys are collected first because removing from a Dictionary while enumerating it
            // throws.
            List<string> temp = new List<string>();
            foreach (string key in mAddressBookMasters.Keys)
            {
               if (mAddressBookMasters[key].IsExpired())
               {
                  temp.Add(key);
               }
            }

            foreach (string key in temp)
            {
               // Entries are only dropped from the cache; the masters are not disposed here.
               mAddressBookMasters.Remove(key);
            }
         }
      }
   }
}
