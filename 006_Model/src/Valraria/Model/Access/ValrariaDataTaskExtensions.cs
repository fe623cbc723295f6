using Valraria.Data;
using Valraria.Model.Query;
using Valraria.Model.Security;

namespace Valraria.Model.Access
{
    public static class ValrariaDataTaskExtensions
    {
        /// <summary>
        ///  Initialize a ISecDataDescriptor (or ISecDescriptor) interface
        ///  with a Task object.
        /// </summary>
        /// <param name="task">Task object to init with.</param>
        public static ISecDataDescriptor GetSecDescriptor(
            this Valraria.Data.Task task)
        {
            return new SecDescriptor(task);
        }


        /// <summary>
        /// Custom ISecDescriptor that examines a Task object
        /// </summary>
        public class SecDescriptor : ISecDataDescriptor
        {
            /// <summary>
            /// User ID that is granted full access.
            /// </summary>
            public string FullAccess
            {
                get;
                protected set;
            }


            /// <summary>
            ///  Takes the full-access user ID from the task owner.
            /// </summary>
            /// <param name="task"></param>
            public SecDescriptor(Valraria.Data.Task task)
            {
                // Full access goes to the task owner's user ID, taken from the owner key.
                FullAccess = 
                    User.GetUserIdFromKey(task.Owner.Value);
            }


            /// <summary>
            /// Used before a task exists, as in Create, where only the user ID is known.
            /// </summary>
            public SecDescriptor(string fullAccessUID)
            {
                FullAccess = fullAccessUID;
            }
        }
    }
}
