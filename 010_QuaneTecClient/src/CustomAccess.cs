using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using QuaneTec.Client.TJson;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace QuaneTec.Client
{
    /// <summary>
    /// Typed create, read, update and delete for Custom records; it mirrors AppointmentAccess with
    /// Custom types.
    /// </summary>
    public class CustomAccess : Access
    {
        public CustomSchema Schema { get; protected set; }
        public MxEntityTransformer<CustomSchema, Custom> Transformer { get; protected set; }
        public CustomAccess(QuaneTecClient client, CustomSchema schema, CustomTransformer transformer)
            : base(client)
        {
            this.Schema = schema;
            this.Transformer = transformer;
        }

        /**
         * Create Custom
         * (Parameter)
         * c: Custom object
         * fn: (optional) configure write operation, set fields to write
         */
        public int Create(Custom c, Action<CustomSaveOperation> fn = null)
        {
            // The callback runs before Execute so it can set which fields are written.
            var writeOperation = new CustomSaveOperation(this.Transformer, c);
            if (fn != null)
            {
                fn(writeOperation);
            }
            var op = client.Execute(client.Create, new Operation[] { writeOperation });

            return ReturnWith(op.Code, op.Msg);
        }

        // Read from Key
        /**
         * Read from Custom Key
         * (Parameter)
         * Scope: global / userLogin
         * key: Custom object Key
         * (fn): Operation, set read fields to write
         * (Return)
         * Custom
         */
        public Custom Read(Scope scope, CustomKey key, Action<CustomReadOperation> fn = null)
        {
            // Key reads are sent as an "$EQ" clause on "Key", sharing the clause read path.
            var readOperation = new CustomReadOperation(
                this.Transformer,
                this.Schema,
               scope,
               new MxEntityKeyClause("Key", "$EQ", key));
            if (fn != null)
            {
                fn(readOperation);
            }
            // The read operation is sent alone, so the result code refers only to it.
            var r = client.Execute(client.Read, new Operation[] { readOperation });
            // Data is read from the operation only when the service reports NoError; otherwise
            // null is returned with the message.
            if (r.Code != (int)ErrorCode.NoError)
            {
                return this.ReturnWith1<Custom>(null, r.Msg);
            }
            return this.ReturnWith1<Custom>(readOperation.GetData(), r.Msg);
        }

        // Read from clause query
        /**
         * Read from clause query
         * (Parameter)
         * Scope: global / userLogin
         * query: Clause
         * (fn): Operation, set read fields to write
         * (Return)
         * IEnumerable<Custom>
         */
        public IEnumerable<Custom> Read(Scope scope, Clause query, Action<CustomReadOperation> fn = null)
        {
            var readOperation = new CustomReadOperation(
                this.Transformer,
                this.Schema,
               scope,
               query);
            if (fn != null)
            {
                fn(readOperation);
            }
            var r = client.Execute(client.Read, new Operation[] { readOperation });
            // On error null is passed on instead of whatever the operation holds.
            if (r.Code != (int)ErrorCode.NoError)
            {
                return this.ReturnWith<Custom>(null, r.Msg);
            }
            return this.ReturnWith<Custom>(readOperation.GetData(), r.Msg);
        }

        /**
         * Update Custom
         * (Parameter)
         * c: Custom object
         * fn: (optional) configure write operation, set fields to write
         */
        public int Update(Custom c, Action<CustomSaveOperation> fn = null)
        {
            var writeOperation = new CustomSaveOperation(this.Transformer, c);
            if (fn != null)
            {
                fn(writeOperation);
            }
            var op = client.Execute(client.Update, new Operation[] { writeOperation });

            return ReturnWith(op.Code, op.Msg);
        }

        /**
         * Delete Custom
         * (Parameter)
         * obj: Custom object
         * fn: (optional) configure write operation, set fields to write
         */
        public int Delete(Custom obj, Action<CustomSaveOperation> fn = null)
        {
            // Delete reuses the save operation; the client.Delete endpoint decides the action.
            var writeOperation = new CustomSaveOperation(this.Transformer, obj);
            if (fn != null)
            {
                fn(writeOperation);
            }
            var op = client.Execute(client.Delete, new Operation[] { writeOperation });

            return ReturnWith(op.Code, op.Msg);
        }
    }
}
