/*
 * Runs document create, read, update and delete calls through the client, and transfers a
 * document's binary content. Each call builds a save or read operation from the Schema and
 * Transformer set at construction. An optional callback can adjust the operation before it is
 * sent. The operation then goes through client.Execute with the matching client action, and the
 * result code and message are handed to the ReturnWith helpers. Content is downloaded from the
 * document's "downloadUrl" property and uploaded through client.UploadFile.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System;
using Newtonsoft.Json.Linq;
using QuaneTec.Client.TJson;
using QuaneTec.Client.Query;
using System.Security.Cryptography.X509Certificates;
using QuaneTec.Client.Object;

namespace QuaneTec.Client
{
    public class DocumentAccess : Access
    {
        public DocumentSchema Schema { get; protected set; }

        public MxEntityTransformer<DocumentSchema, Document> Transformer { get; protected set; }

        public DocumentAccess(QuaneTecClient client, DocumentSchema schema, DocumentTransformer transformer)
            : base(client)
        {
            Schema = schema;
            Transformer = transformer;
        }

        /// <summary>
        /// The optional callback runs after the operation is built and before Execute, so any
        /// settings it makes on the operation are part of the request.
        /// </summary>
        public int Create(Document doc, Action<DocumentSaveOperation> fn = null)
        {
            DocumentSaveOperation op = new DocumentSaveOperation(Transformer, doc);

            if (fn != null)
                fn(op);

            var r = client.Execute(client.Create, op);

            return ReturnWith(r.Code, r.Msg);
        }

        public Document Read(Scope scope, DocumentKey key, Action<DocumentReadOperation> fn = null)
        {
            // The key becomes an equality clause on the "Key" field, so this overload uses the
            // same read path as the query overload.
            DocumentReadOperation op = new DocumentReadOperation(Transformer, Schema, scope, new MxInt32KeyClause("Key", "$EQ", key));

            if (fn != null)
                fn(op);

            var r = client.Execute(client.Read, op);

            // A nonzero result code means failure: the operation's data is not read, and null is
            // passed on with the message.
            if (r.Code != 0)
                return ReturnWith1<Document>(null, r.Msg);

            return ReturnWith1<Document>(op.GetData(), r.Msg);
        }

        public IEnumerable<Document> Read(Scope scope, Clause query, Action<DocumentReadOperation> fn = null)
        {
            DocumentReadOperation op = new DocumentReadOperation(Transformer, Schema, scope, query);

            if (fn != null)
                fn(op);

            var r = client.Execute(client.Read, op);

            if (r.Code != 0)
                return ReturnWith((IEnumerable<Document>)null, r.Msg);

            return ReturnWith(op.GetData(), r.Msg);
        }

        public int Update(Document doc, Action<DocumentSaveOperation> fn = null)
        {
            DocumentSaveOperation op = new DocumentSaveOperation(Transformer, doc);

            if (fn != null)
                fn(op);

            var r = client.Execute(client.Update, op);

            return ReturnWith(r.Code, r.Msg);
        }

        public int Delete(Document obj, Action<DocumentSaveOperation> fn = null)
        {
            DocumentSaveOperation op = new DocumentSaveOperation(Transformer, obj);

            if (fn != null)
                fn(op);

            var r = client.Execute(client.Delete, op);

            return ReturnWith(r.Code, r.Msg);
        }

        public bool ReadData(Document doc, Stream oss)
        {
            bool h = true;
            try
            {

                // downloadUrl may be relative. The Uri constructor resolves it against the
                // client's endpoint address, and an absolute URL replaces that base.
                var fileURL = new Uri(client.Endpoint.Address.Uri, doc.Property<MxString>("downloadUrl").Value);
                using (WebClient webClient = new WebClient())
                {
                    // The whole file is held in memory before it is written.
                    byte[] data = webClient.DownloadData(fileURL);
                    // Disposing the BinaryWriter also closes oss, so the caller cannot use that
                    // stream after this returns.
                    using (BinaryWriter writer = new BinaryWriter(oss))
                    {
                        writer.Write(data);
                        writer.Flush();
                        writer.Close();
                    }
                }
            }
            catch (Exception exx)
            {
                // Any failure in building the URL, downloading or writing is reported only as
                // false.
                h = false;
            }
            return h;
        }

        public bool SaveData(Document doc, Stream iss,string fileName)
        {
            bool h = true;
            try
            {
                // A MemoryStream passes through; any other stream type is copied into one here.
                MemoryStream mm = iss as MemoryStream;
                // A null stream skips the copy and reaches UploadFile as null. A MemoryStream is
                // passed at its current position and is not rewound.
                if (mm == null && iss != null)
                {
                    mm = new MemoryStream();
                    iss.CopyTo(mm);
                    // Rewinding lets the upload read the copied bytes from the start.
                    mm.Position = 0;
                }
                h = client.UploadFile(client.Token,doc.Key.Value,fileName,
                                  mm);
            }
            catch (Exception ex)
            {
                h = false;
            }

            return h;
        }
    }
}
