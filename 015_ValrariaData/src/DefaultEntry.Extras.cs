/*
 * Derives the default entry's key from the current user's key. GetDefaultEntryKey parses that key,
 * replaces its object name, wraps its value between strings from constant-argument calls, and
 * returns the re-serialized key.
 */
using System;
using System.Resources;
using BridaTix;


namespace Valraria.Data
{
    [Serializable]
    public class DefaultEntry : Individual // holds all the default fields
    {
        public static string GetDefaultEntryKey(string currentUserKey)
        {
            MxKey currentUser= new MxKey(currentUserKey);
            currentUser.ObjectName=ar.coe( 19318);
            currentUser.Value=ar.coe( 17431)+currentUser.Value+ar.coe( 17518)+ar.coe( 17500);
            return currentUser.ToString();
        }

        public DefaultEntry() : base()
        {
            
        }
    }
}
