/*
 * Defines a multi-select list field of notification targets. The enum schema wraps a single
 * NotificationTargetSchema item schema and acts as the factory for both the list field and its
 * item objects. Validation walks every item through that item schema.
 */
using System.Collections.Generic;
using System.Linq;
using Valraria.Data;
using Valraria.Model;
using Valraria;

namespace Valraria.Model
{
    #region NotificationTargetEnumSchema
    public sealed class NotificationTargetEnumSchema : MxEnum2Schema<NotificationTargetSchema>
    {
        public NotificationTargetEnumSchema(IAccessContext ctx, FieldCode code, string name = null)
            : base("NotificationTargetEnum", ctx, code)
        {
            Item = new NotificationTargetSchema(ctx, new FieldCode(code, "u!"));
            SingleSelect = false;
        }
        /// <summary>
        /// The checks run in order, so a T that both types satisfy, such as IValue, gets the list
        /// field rather than an item. Any other T gets null.
        /// </summary>
        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(NotificationTargetEnumField)))
                return new NotificationTargetEnumField(this) as T;
            if (typeof(T).IsAssignableFrom(typeof(NotificationTargetObject)))
                return new NotificationTargetObject(this.Item) as T;
            return default(T);
        } 
        #region Validate
        /// <summary>
        /// Null or a value of another type fails, while an empty list passes. The first item
        /// rejected by its own schema stops the walk, leaving msg as that schema set it.
        /// </summary>
        public override bool Validate(IValue v, ref string msg)
        {
            if (v != null)
            {
                if (!typeof(NotificationTargetEnumField).IsAssignableFrom(v.GetType()))
                    return false;
                else
                {
                    foreach (NotificationTargetObject i in (NotificationTargetEnumField)v)
                    {
                        if (!i.Schema.Validate(i, ref msg))
                            return false;
                    }
                    return true;
                }
            }
            return false;
        } 
        #endregion
    } 
    #endregion

    #region NotificationTargetEnumField
    public class NotificationTargetEnumField : MxEnum2List<NotificationTargetEnumSchema, NotificationTargetSchema, INotificationTargetObject>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public NotificationTargetEnumField(NotificationTargetEnumSchema sch)
            : base(sch)
        {
        }

        /// <summary>
        /// Returns a list of all the recipient keys.
        /// </summary>
        public IEnumerable<NotificationTargetKey> Keys { get { return this.Where(c => c.Key.HasValue).Select(c => c.Key); } }
    }
    #endregion
}
