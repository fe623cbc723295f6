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
    /// Typed create, read, update and delete for EmailMessage, mirroring the other access classes.
    /// </summary>
    public class EmailMessageAccess : Access
    {
        public EmailMessageSchema Schema { get; protected set; }
        public MxEntityTransformer<EmailMessageSchema, EmailMessage> Transformer { get; protected set; }
        public EmailMessageAccess(QuaneTecClient client, EmailMessageSchema schema, EmailMessageTransformer transformer)
            : base(client)
        {
            this.Schema = schema;
            this.Transformer = transformer;
        }

        /**
         * Create EmailMessage
         * (Parameter)
         * c: EmailMessage object
         * fn: (optional) configure write operation, set fields to write
         */
        public int Create(EmailMessage doc, Action<EmailMessageSaveOperation> fn = null)
        {
            // The callback runs before Execute, so it can change which fields are written.
            var writeOperation = new EmailMessageSaveOperation(this.Transformer, doc);
            if (fn != null)
            {
                fn(writeOperation);
            }
            var op = client.Execute(client.Create, new Operation[] { writeOperation });

            return ReturnWith(op.Code, op.Msg);
        }

        // Read from Key
        /**
         * Read from EmailMessage Key
         * (Parameter)
         * Scope: global / userLogin
         * key: EmailMessage object Key
         * (fn): Operation, set read fields to write
         * (Return)
         * EmailMessage
         */
        public EmailMessage Read(Scope scope, EmailMessageKey key, Action<EmailMessageReadOperation> fn = null)
        {
            // Key reads become an "$EQ" clause on "Key".
            var readOperation = new EmailMessageReadOperation(
                this.Transformer,
                this.Schema,
               scope,
               new MxEntityKeyClause("Key", "$EQ", key));
            if (fn != null)
            {
                fn(readOperation);
            }
            // The single read operation is sent alone, so its code stands for this read only.
            var r = client.Execute(client.Read, new Operation[] { readOperation });
            // Data is taken from the operation only on NoError; otherwise null is returned with
            // the message.
            if (r.Code != (int)ErrorCode.NoError)
            {
                return this.ReturnWith1<EmailMessage>(null, r.Msg);
            }
            return this.ReturnWith1<EmailMessage>(readOperation.GetData(), r.Msg);
        }

        // Read from clause query
        /**
         * Read from clause query
         * (Parameter)
         * Scope: global / userLogin
         * query: Clause
         * (fn): Operation, set read fields to write
         * (Return)
         * IEnumerable<EmailMessage>
         */
        public IEnumerable<EmailMessage> Read(Scope scope, Clause query, Action<EmailMessageReadOperation> fn = null)
        {
            var readOperation = new EmailMessageReadOperation(
                this.Transformer,
                this.Schema,
               scope,
               query);
            if (fn != null)
            {
                fn(readOperation);
            }
            var r = client.Execute(client.Read, new Operation[] { readOperation });
            // On error null is passed on instead of partial data.
            if (r.Code != (int)ErrorCode.NoError)
            {
                return this.ReturnWith<EmailMessage>(null, r.Msg);
            }
            return this.ReturnWith<EmailMessage>(readOperation.GetData(), r.Msg);
        }

        /**
         * Update EmailMessage
         * (Parameter)
         * c: EmailMessage object
         * fn: (optional) configure write operation, set fields to write
         */
        public int Update(EmailMessage doc, Action<EmailMessageSaveOperation> fn = null)
        {
            var writeOperation = new EmailMessageSaveOperation(this.Transformer, doc);
            if (fn != null)
            {
                fn(writeOperation);
            }
            var op = client.Execute(client.Update, new Operation[] { writeOperation });

            return ReturnWith(op.Code, op.Msg);
        }

        /**
         * Delete EmailMessage
         * (Parameter)
         * obj: EmailMessage object
         * fn: (optional) configure write operation, set fields to write
         */
        public int Delete(EmailMessage obj, Action<EmailMessageSaveOperation> fn = null)
        {
            // Delete reuses the save operation; the client.Delete endpoint selects the action.
            var writeOperation = new EmailMessageSaveOperation(this.Transformer, obj);
            if (fn != null)
            {
                fn(writeOperation);
            }
            var op = client.Execute(client.Delete, new Operation[] { writeOperation });

            return ReturnWith(op.Code, op.Msg);
        }
    }
}
