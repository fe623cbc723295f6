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
    /// Typed create, read, update and delete for Appointment; each call builds one operation and
    /// sends it alone through the client.
    /// </summary>
    public class AppointmentAccess : Access
    {
        public AppointmentSchema Schema { get; protected set; }
        public MxEntityTransformer<AppointmentSchema, Appointment> Transformer { get; protected set; }
        public AppointmentAccess(QuaneTecClient client, AppointmentSchema schema, AppointmentTransformer transformer)
            : base(client)
        {
            this.Schema = schema;
            this.Transformer = transformer;
        }

        /**
         * Create Appointment
         * (Parameter)
         * c: Appointment object
         * fn: (optional) configure write operation, set fields to write
         */
        public int Create(Appointment c, Action<AppointmentSaveOperation> fn = null)
        {
            // The optional callback runs after construction, so it can change fields or options
            // before the operation is executed.
            var writeOperation = new AppointmentSaveOperation(this.Transformer, c);
            if (fn != null)
            {
                fn(writeOperation);
            }
            // Only a single operation is sent, so the returned code and message belong to this
            // appointment alone.
            var op = client.Execute(client.Create, new Operation[] { writeOperation });

            return ReturnWith(op.Code, op.Msg);
        }

        // Read from Key
        /**
         * Read from Appointment Key
         * (Parameter)
         * Scope: global / userLogin
         * key: Appointment object Key
         * (fn): Operation, set read fields to write
         * (Return)
         * Appointment
         */
        public Appointment Read(Scope scope, AppointmentKey key, Action<AppointmentReadOperation> fn = null)
        {
            // A key read is expressed as an "$EQ" clause on the "Key" field, so it goes through
            // the same read path as clause queries.
            var readOperation = new AppointmentReadOperation(
                this.Transformer,
                this.Schema,
               scope,
               new MxEntityKeyClause("Key", "$EQ", key));
            if (fn != null)
            {
                fn(readOperation);
            }
            // The callback has already run, so any field selection it made applies to this
            // request.
            var r = client.Execute(client.Read, new Operation[] { readOperation });
            // On any error the read data is not touched and null is passed on with the service
            // message.
            if (r.Code != (int)ErrorCode.NoError)
            {
                return this.ReturnWith1<Appointment>(null, r.Msg);
            }
            // ReturnWith1 yields a single Appointment, unlike the list form used by the clause
            // read.
            return this.ReturnWith1<Appointment>(readOperation.GetData(), r.Msg);
        }

        // Read from clause query
        /**
         * Read from clause query
         * (Parameter)
         * Scope: global / userLogin
         * query: Clause
         * (fn): Operation, set read fields to write
         * (Return)
         * IEnumerable<Appointment>
         */
        public IEnumerable<Appointment> Read(Scope scope, Clause query, Action<AppointmentReadOperation> fn = null)
        {
            var readOperation = new AppointmentReadOperation(
                this.Transformer,
                this.Schema,
               scope,
               query);
            if (fn != null)
            {
                fn(readOperation);
            }
            // Same execution path as the key read; only the clause and the return shape differ.
            var r = client.Execute(client.Read, new Operation[] { readOperation });
            if (r.Code != (int)ErrorCode.NoError)
            {
                // On error null goes to ReturnWith with the message instead of the partially read
                // data.
                return this.ReturnWith<Appointment>(null, r.Msg);
            }
            return this.ReturnWith<Appointment>(readOperation.GetData(), r.Msg);
        }

        /**
         * Update Appointment
         * (Parameter)
         * c: Appointment object
         * fn: (optional) configure write operation, set fields to write
         */
        public int Update(Appointment c, Action<AppointmentSaveOperation> fn = null)
        {
            var writeOperation = new AppointmentSaveOperation(this.Transformer, c);
            if (fn != null)
            {
                fn(writeOperation);
            }
            var op = client.Execute(client.Update, new Operation[] { writeOperation });

            return ReturnWith(op.Code, op.Msg);
        }

        /**
         * Delete Appointment
         * (Parameter)
         * obj: Appointment object
         * fn: (optional) configure write operation, set fields to write
         */
        public int Delete(Appointment obj, Action<AppointmentSaveOperation> fn = null)
        {
            // Delete uses the same save operation as create and update; only the client endpoint
            // passed to Execute tells them apart.
            var writeOperation = new AppointmentSaveOperation(this.Transformer, obj);
            if (fn != null)
            {
                fn(writeOperation);
            }
            var op = client.Execute(client.Delete, new Operation[] { writeOperation });

            return ReturnWith(op.Code, op.Msg);
        }
    }
}
