// Stand-in for the running Valraria client (the Windows client, or Web Access's browser helper); this is not the real
// program. It serves the Word add-in's pipe requests from the records it is given: the list's current and selected
// records, the merge field lists and values, and it keeps the merge notes and document links it is sent.
// A request is UTF-8 text ended by a zero byte; the answer is written and the pipe closed.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading;

namespace ValrariaClient
{
    public class ClientStandIn : IDisposable
    {
        private readonly string m_Pipe;
        private readonly Thread m_Thread;
        private volatile bool m_Stop;

        /// <summary>Records of the list, each field name to value; "Key" is the record id.</summary>
        public readonly List<Dictionary<string, string>> Records = new List<Dictionary<string, string>>();
        /// <summary>The merge fields of each field list (e.g. "FieldListAbEntry"): name to friendly name.</summary>
        public readonly Dictionary<string, List<KeyValuePair<string, string>>> FieldLists = new Dictionary<string, List<KeyValuePair<string, string>>>();
        /// <summary>The ids selected in the list.</summary>
        public readonly List<string> Selected = new List<string>();
        /// <summary>Merge notes written ("action|id|note") and documents linked ("id|path").</summary>
        public readonly List<string> Notes = new List<string>();
        public readonly List<string> Links = new List<string>();
        public int Current;
        public string BaseUrl;
        public string Login = "";
        public string Table = "ab";

        public ClientStandIn(string pipeName, string baseUrl)
        {
            m_Pipe = pipeName;
            BaseUrl = baseUrl;
            m_Thread = new Thread(Serve) { IsBackground = true };
            m_Thread.Start();
        }

        private void Serve()
        {
            while (!m_Stop)
            {
                try
                {
                    using (NamedPipeServerStream pipe = new NamedPipeServerStream(m_Pipe, PipeDirection.InOut, 1))
                    {
                        pipe.WaitForConnection();
                        if (m_Stop)
                            return;
                        MemoryStream request = new MemoryStream();
                        int b;
                        while ((b = pipe.ReadByte()) > 0)
                            request.WriteByte((byte)b);
                        string answer;
                        lock (this)
                            answer = Answer(Encoding.UTF8.GetString(request.ToArray()));
                        byte[] data = Encoding.UTF8.GetBytes(answer);
                        pipe.Write(data, 0, data.Length);
                        pipe.Flush();
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private Dictionary<string, string> Record(string id)
        {
            return Records.FirstOrDefault(r => r["Key"] == id);
        }

        private string Answer(string request)
        {
            string[] parts = request.Split('\n');
            switch (parts[0])
            {
                case "Test":
                case "URL": return BaseUrl;
                case "Login": return Login;
                case "CurRec": return BaseUrl + "\n" + Table + "\n" + (Current < Records.Count ? Records[Current]["Key"] : "");
                case "SelRec": return string.Join("|", Selected);
                case "Prev":
                case "Next":
                    int next = Current + (parts[0] == "Prev" ? -1 : 1);
                    if (next < 0 || next >= Records.Count)
                        return "";
                    Current = next;
                    return "OK";
                case "FieldList":
                    List<KeyValuePair<string, string>> fields;
                    if (!FieldLists.TryGetValue(parts[1], out fields))
                        return "<MergeFields/>";
                    return "<MergeFields>" + string.Concat(fields.Select(f => "<Field name=\"" + SecurityElement.Escape(f.Key)
                        + "\" friendlyName=\"" + SecurityElement.Escape(f.Value) + "\"/>")) + "</MergeFields>";
                case "FieldValues":
                    Dictionary<string, string> record = Record(parts[1]);
                    if (record == null)
                        return "<AbEntries/>";
                    return "<AbEntries><AbEntry" + string.Concat(parts[2].Split(',').Where(record.ContainsKey).Distinct()
                        .Select(n => " " + n + "=\"" + SecurityElement.Escape(record[n]) + "\"")) + "/></AbEntries>";
                case "Strings": return "<CustomStrings/>";
                case "Link":
                    Links.Add(parts[1] + "|" + parts[2]);
                    return "OK";
                case "Note":
                    Notes.Add(parts[1] + "|" + parts[2] + "|" + string.Join("\n", parts.Skip(3)));
                    return "OK";
                default: return "";
            }
        }

        public void Dispose()
        {
            m_Stop = true;
            try
            {
                using (NamedPipeClientStream wake = new NamedPipeClientStream(".", m_Pipe, PipeDirection.InOut))
                    wake.Connect(200);
            }
            catch (Exception)
            {
            }
            m_Thread.Join(2000);
        }
    }
}
