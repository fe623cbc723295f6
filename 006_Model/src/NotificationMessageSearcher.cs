/*
 * Runs a filtered, sorted query for notification messages and streams the rows back as objects.
 * Read builds the SQL through a helper, sets Fields for the schema and scope, executes the command
 * and keeps the open reader. Enumeration then advances that reader and turns each row into an
 * object through ReadObject. Only one reader is held, so calling Read again disposes the previous
 * one and cuts off any enumeration still running. LastErrorCode is Unknown2 after construction,
 * Unknown while Read runs and Ok after it succeeds, so it stays Unknown if a step throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

    internal class NotificationMessageSearcher : NotificationMessageAccessBase, INotificationMessageSearcher
    {
        public ErrorCode LastErrorCode { get; protected set; }

        /// <summary>
        /// Shared with enumeration; it must stay open between Read and the end of iteration.
        /// </summary>
        protected SqlDataReader reader;

        public NotificationMessageSearcher(IAccessContext context,
            Action<INotificationMessageSearcher> offload = null)
            : base(context)
        {
            LastErrorCode = ErrorCode.Unknown2;
        }

        public bool Read(NotificationMessageSchema schema, IScope scope, Clause q, ReadOption options)
        {
            LastErrorCode = ErrorCode.Unknown;
            using (var command = Connection.CreateCommand())
            {
                var sb = new StringBuilder(1024);
                var helper = new NotificationSetupSchema2(Context, command, StringTableLoader.GetString(189875));
                // Fields must be set here because enumeration reads each row through ReadFields,
                // which iterates these bindings.
                Fields = helper.BuildMultiValueProperties(schema, scope);
                var filter = helper.ToSql(q);
                var srt = helper.BuildOrderByClause(schema, options);

                // The statement is assembled in clause order: the select list, the table, the
                // filter block and then the order-by block.
                helper.AppendSelect(sb);
                helper.AppendTableHeader(sb);
                helper.AppendBlock2(sb, filter);
                helper.AppendBlock(sb, srt);

                command.CommandText = sb.ToString();
                if (reader != null)
                    reader.Dispose();
                // The command is disposed at the end of the using block while the reader stays
                // open; the reader is disposed by the next Read or in Dispose.
                reader = command.ExecuteReader();
            }

            (Schema, Scope) = (schema, scope);
            LastErrorCode = ErrorCode.Ok;

            // HasRows reports whether the query matched anything without consuming a row, so
            // enumeration still starts at the first row.
            return reader.HasRows;
        }

        public IEnumerator<INotificationMessageObject> GetEnumerator()
        {
            // Iteration is lazy and single-pass over the shared reader. It yields nothing if Read
            // was never called, and it yields nothing again once the reader is exhausted.
            while (reader != null && reader.Read())
                yield return ReadObject(reader);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (reader != null)
                {
                    reader.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
