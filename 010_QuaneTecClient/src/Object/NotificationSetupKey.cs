/*
 * Int32 key labelled "NotificationSetup", created either empty or from a given id.
 */
using System;

namespace QuaneTec.Client.Object
{
    public class NotificationSetupKey : MxInt32Key
    {
        public NotificationSetupKey () : base ("NotificationSetup") {}
        public NotificationSetupKey (Int32 id) : base ("NotificationSetup", id) {}
    }
}
