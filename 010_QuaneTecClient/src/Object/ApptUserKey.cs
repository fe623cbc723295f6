/*
 * Uid key for appointment users, naming its key type "ApptUser".
 */
using System;

namespace QuaneTec.Client.Object
{
    public class ApptUserKey : MxUidKey
    {
        public ApptUserKey() : base("ApptUser")
        {
        }
    }
}
