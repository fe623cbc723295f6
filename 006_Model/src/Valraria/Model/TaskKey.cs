using System;

namespace Valraria.Model
{
    /// <summary>
    /// Task key object consists of the key value and the numeric id of the task.
    ///  + numeric id is the actual value stored in the database. It is unique for each task record.
    ///  + key value is a string represent the task in the database.  task key is always prefixed with Task
    ///     for example: Task ID=1000. Task is the type of object the key is referencing.  ID is a keyword
    ///     to represent the numeric id of an task, and it is followed by = sign and numeric id following it.
    /// </summary>
    public class TaskKey : MxInt32KeyBase
    {
        /// <summary>
        /// The object name that this field is associated with
        /// </summary>
        public const string ObjectName = "Task";

        /// <summary>
        /// Construct a TaskKey of the default schema.
        /// </summary>
        public TaskKey() : base(EntityType.Task) { }

        /// <summary>
        /// Construct a TaskKey using the given schema.
        /// </summary>
        /// <param name="schema">schema to use</param>
        public TaskKey(KeySchema schema) : base(schema, EntityType.Task) { }

        /// <summary>
        /// Assign task key from another task key
        /// </summary>
        /// <param name="key">key to assign from</param>
        public void Assign(TaskKey key)
        {
            Value = key.Value;
            Id = key.Id;
        }

        /// <summary>
        /// Assign the task key from a record id.
        /// Pass zero will reset the task key
        /// </summary>
        /// <param name="recordId">record id used to assign task key</param>
        public override void Assign(int recordId)
        {
            // Only positive ids build a key; zero or a negative id leaves the key cleared.
            if (recordId > 0)
            {
                // For recordId 1000 the encoded text is the object name, the id keyword and 1000,
                // made URL-safe Base64.
                Value = MxKey.EncodeUrlSafeBase64(ObjectName + KEYWORD_ID + recordId);
                Id = recordId;
            }
            else
            {
                Clear();
            }
        }

        /// <summary>
        /// Assign the task key from a string represent an task key
        /// empty or null will reset the task key.
        /// parameter needs to be of the format Task ID=1000
        /// </summary>
        /// <param name="key">key string</param>
        public override bool TryParse(string key)
        {
            // TryDecodeTokens must yield exactly two tokens: the object name and the numeric id.
            string[] vals;

            if (!MxKey.TryDecodeTokens(out vals, key))
                return false;

            // Keys naming another object type are rejected here, so a territory key never parses
            // as a task key.
            if (vals.Length != 2 || !MxKey.FirstKeyEquals(vals, ObjectName))
                return false;

            // A non-numeric or out-of-range token is refused, so TryParse returns false
            // instead of throwing.
            int id;
            if (!int.TryParse(vals[1], out id))
                return false;
            // An id of zero is refused because Assign treats zero or less as an empty key.
            if (id == 0)
                return false;

            // The original key string is stored as the value, not a re-encoded one, so Value keeps
            // whatever encoding the caller passed.
            Value = key;
            Id = id;

            return true;
        }
    }
}
