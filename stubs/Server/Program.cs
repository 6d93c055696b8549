// Stand-in for the workflow server's replication web service: answers the six SOAP operations that
// the JTXServer client calls, over HTTP on 127.0.0.1 (JTXServer.exe PORT DATAFOLDER), and prints a
// line for each call. The data folder holds database.xml (the document that export and import
// move), nodes.xml (the replication nodes) and output/ (the replication output files).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace JTXServerStandIn
{
    /// <summary>
    /// Serves one request at a time in an endless loop. The first element of the SOAP body is taken
    /// as the call, and Answer's result is wrapped in a NameResponse/NameResult envelope with
    /// status 200. Any exception becomes a SOAP fault with status 500, such as an unknown operation
    /// or a body with no caller element.
    /// </summary>
    static class Program
    {
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";
        static readonly XNamespace Ns = "urn:JTXServer";
        static string s_folder;

        static string DatabaseFile { get { return Path.Combine(s_folder, "database.xml"); } }
        static string NodesFile { get { return Path.Combine(s_folder, "nodes.xml"); } }

        static int Main(string[] args)
        {
            s_folder = Path.GetFullPath(args[1]);
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/");
            listener.Start();
            Console.WriteLine("listening on http://127.0.0.1:" + args[0] + "/ with data in " + s_folder);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string answer;
                try
                {
                    XElement call = XDocument.Load(context.Request.InputStream).Root.Element(Soap + "Body").Elements().First();
                    string user = (string)call.Element(Ns + "caller").Element(Ns + "Username");
                    Console.WriteLine(call.Name.LocalName + " called by " + user);
                    answer = Envelope(new XElement(Ns + (call.Name.LocalName + "Response"), new XElement(Ns + (call.Name.LocalName + "Result"), Answer(call))));
                    context.Response.StatusCode = 200;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("fault: " + ex.Message);
                    answer = Envelope(new XElement(Soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", ex.Message)));
                    context.Response.StatusCode = 500;
                }
                byte[] body = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        static string Envelope(XElement content)
        {
            return new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XAttribute(XNamespace.Xmlns + "xsi", Xsi), new XElement(Soap + "Body", content)).ToString(SaveOptions.DisableFormatting);
        }

        static string Time(DateTime time)
        {
            return XmlConvert.ToString(time, XmlDateTimeSerializationMode.Utc);
        }

        /// <summary>The operation's result: text, or the elements of an array.</summary>
        static object Answer(XElement call)
        {
            switch (call.Name.LocalName)
            {
                case "ExportDatabase":
                    return File.ReadAllText(DatabaseFile);
                case "ExportDatabaseSince":
                {
                    DateTime since = XmlConvert.ToDateTime((string)call.Element(Ns + "since"), XmlDateTimeSerializationMode.Utc);
                    if (File.GetLastWriteTimeUtc(DatabaseFile) > since)
                        return File.ReadAllText(DatabaseFile);
                    return new XElement(XElement.Load(DatabaseFile).Name).ToString();
                }
                case "ImportDatabase":
                {
                    XElement incoming = XElement.Parse((string)call.Element(Ns + "jxl"));
                    if ((bool)call.Element(Ns + "merge"))
                    {
                        XElement current = XElement.Load(DatabaseFile);
                        current.Add(incoming.Elements());
                        incoming = current;
                    }
                    incoming.Save(DatabaseFile);
                    return Time(File.GetLastWriteTimeUtc(DatabaseFile));
                }
                case "GetReplicationNodes":
                    return XElement.Load(NodesFile).Elements("node").Select(node => new XElement(Ns + "JTXReplicationNode",
                        new XElement(Ns + "ID", (string)node.Attribute("id")),
                        new XElement(Ns + "Name", (string)node.Attribute("name")),
                        new XElement(Ns + "ServerURL", (string)node.Attribute("serverURL")),
                        new XElement(Ns + "IsParent", (string)node.Attribute("isParent")),
                        new XElement(Ns + "IsConnected", (string)node.Attribute("isConnected")),
                        node.Attribute("lastSync") == null
                            ? new XElement(Ns + "LastSync", new XAttribute(Xsi + "nil", "true"))
                            : new XElement(Ns + "LastSync", (string)node.Attribute("lastSync"))));
                case "DeleteReplicationInfo":
                {
                    XElement nodes = XElement.Load(NodesFile);
                    var synchronised = nodes.Elements("node").Attributes("lastSync").ToList();
                    synchronised.Remove();
                    nodes.Save(NodesFile);
                    return synchronised.Count;
                }
                case "CleanupReplicationOutput":
                {
                    string file = Path.Combine(s_folder, "output", Path.GetFileName((string)call.Element(Ns + "outputFile")));
                    if (!File.Exists(file))
                        return 0;
                    File.Delete(file);
                    return 1;
                }
            }
            throw new InvalidOperationException("Unknown operation " + call.Name.LocalName);
        }
    }
}
