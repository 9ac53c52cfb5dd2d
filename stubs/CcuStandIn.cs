// Stand-in for the HomeMatic central unit (a device): serves the unit's XML-API on 127.0.0.1
// from the data file ccu.xml, kept in memory, with only the calls that the client makes.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace Stubs
{
    public class CcuStandIn
    {
        private readonly XmlDocument _data = new XmlDocument();
        private readonly TextWriter _log;
        private HttpListener _listener;

        public CcuStandIn(string dataFile, TextWriter log)
        {
            _data.Load(dataFile);
            _log = log;
        }

        public string Url { get; private set; }

        public void Start(int port)
        {
            Url = "http://127.0.0.1:" + port + "/";
            _listener = new HttpListener();
            _listener.Prefixes.Add(Url);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                _log.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery);
                XmlElement reply = null;
                lock (_data)
                {
                    string path = context.Request.Url.AbsolutePath;
                    if (path.StartsWith("/addons/xmlapi/") && path.EndsWith(".cgi"))
                        reply = Answer(Path.GetFileNameWithoutExtension(path), context.Request.QueryString);
                }
                byte[] body = Encoding.UTF8.GetBytes(reply == null ? "" : reply.OwnerDocument.OuterXml);
                context.Response.StatusCode = reply == null ? 404 : 200;
                context.Response.ContentType = "text/xml; charset=UTF-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private XmlElement Answer(string name, NameValueCollection query)
        {
            switch (name)
            {
                case "statelist": return Copy("stateList");
                case "roomlist": return Copy("roomList");
                case "favoritelist": return Copy("favoriteList");
                case "functionlist": return Copy("functionList");
                case "programlist": return Copy("programList");
                case "sysvarlist": return Copy("systemVariableList");
                case "rssilist": return Copy("rssiList");
                case "version": return Copy("version");
                // state.cgi here reads only device_id and datapoint_id. A channel_id, which the
                // XML-API add-on on a unit also takes, is ignored, giving an empty state element.
                case "state": return State(query["device_id"], query["datapoint_id"]);
                case "statechange": return StateChange(query["ise_id"], query["new_value"]);
                case "runprogram": return RunProgram(query["program_id"]);
            }
            // Other scripts, among them devicelist.cgi and sysvar.cgi that the XML-API add-on on a
            // unit serves, get a 404 with an empty body here instead of XML.
            return null;
        }

        private XmlElement Copy(string list)
        {
            return Reply(list, _data.DocumentElement[list].ChildNodes);
        }

        private XmlElement State(string deviceId, string dataPointIds)
        {
            if (deviceId != null)
                return Reply("state", _data.SelectNodes("/ccu/stateList/device[@ise_id='" + Number(deviceId) + "']"));
            XmlElement reply = Reply("state", null);
            foreach (string id in Ids(dataPointIds))
            {
                XmlElement point = (XmlElement)_data.SelectSingleNode("//datapoint[@ise_id='" + id + "']");
                if (point == null) continue;
                XmlElement item = reply.OwnerDocument.CreateElement("datapoint");
                item.SetAttribute("ise_id", id);
                item.SetAttribute("value", point.GetAttribute("value"));
                reply.AppendChild(item);
            }
            return reply;
        }

        private XmlElement StateChange(string iseIds, string newValue)
        {
            XmlElement reply = Reply("result", null);
            foreach (string id in Ids(iseIds))
            {
                foreach (XmlElement point in _data.SelectNodes("//datapoint[@ise_id='" + id + "'] | //systemVariable[@ise_id='" + id + "']"))
                {
                    point.SetAttribute("value", newValue);
                    point.SetAttribute("timestamp", Now());
                    XmlElement item = reply.OwnerDocument.CreateElement("changed");
                    item.SetAttribute("id", id);
                    item.SetAttribute("new_value", newValue);
                    reply.AppendChild(item);
                }
            }
            return reply;
        }

        private XmlElement RunProgram(string programId)
        {
            XmlElement reply = Reply("result", null);
            XmlElement program = (XmlElement)_data.SelectSingleNode("/ccu/programList/program[@id='" + Number(programId) + "']");
            if (program == null) return reply;
            program.SetAttribute("timestamp", Now());
            XmlElement item = reply.OwnerDocument.CreateElement("started");
            item.SetAttribute("program_id", program.GetAttribute("id"));
            reply.AppendChild(item);
            return reply;
        }

        /// <summary>
        /// A new document: the XML declaration, then the root element holding copies of nodes.
        /// </summary>
        private static XmlElement Reply(string root, XmlNodeList nodes)
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "UTF-8", null));
            XmlElement element = (XmlElement)doc.AppendChild(doc.CreateElement(root));
            if (nodes != null)
                foreach (XmlNode node in nodes) element.AppendChild(doc.ImportNode(node, true));
            return element;
        }

        private static string[] Ids(string list)
        {
            string[] ids = (list ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < ids.Length; i++) ids[i] = Number(ids[i]);
            return ids;
        }

        private static string Number(string s)
        {
            int n;
            return int.TryParse(s, out n) ? n.ToString() : "0";
        }

        private static string Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
        }
    }
}
