using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using QuaneTec.Client;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using QuaneTecDataService;

namespace QuaneTec.Client.Tests
{
    /// <summary> The data service stand-in on a free port of 127.0.0.1, with a client signed in to it as ADMIN. </summary>
    public sealed class StandIn : IDisposable
    {
        public readonly DataService Service;
        public readonly QuaneTecClient Client;
        public readonly MxEnvironment Env = new MxEnvironment();

        public StandIn()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Service = new DataService(new DataStore(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json")), port);
            Service.Start();
            Client = QuaneTecClient.Create(Env, Service.ServiceUrl);
            if (!Client.Authenticate("Demo", "ADMIN", "admin")) throw new InvalidOperationException("sign-in to the stand-in failed");
        }

        /// <summary> A schema of the entity read from the service, as the callers build theirs. </summary>
        public T Schema<T>(Func<MxEnvironment, FieldCode, T> create, string entity) where T : MxMultiValueSchema
        {
            var sch = create(Env, new FieldCode("/" + entity));
            if (!Client.ReadSchema(sch, new MxStringClause("Key", "$TREE", "/" + entity))) throw new InvalidOperationException("schema read failed");
            return sch;
        }

        public void Dispose()
        {
            Client.Abort();
            Service.Dispose();
        }
    }
}
