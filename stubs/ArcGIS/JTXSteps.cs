// Stand-in for the host's workflow API (ESRI.ArcGIS.JTX): the step, form, feedback, export and
// replication interfaces that the project implements or calls, with plain classes behind them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ESRI.ArcGIS.JTX
{
    /// <summary>
    /// Declares the workflow step, feedback, form, extension, export and replication interfaces and
    /// backs them with plain classes. Feedback messages go to the console. The XML writer copies a
    /// map element or each record of a task workflow record set under an element named for the
    /// type. The reader hands those copies back, and when it is given a JTXDatabase it first merges
    /// each item into it. Replication nodes are plain property bags kept in a list.
    /// </summary>
    public interface IJTXCustomStep
    {
        string ArgumentDescriptions { get; }
        int Execute(int jobID, int stepID, ref object[] argv, ref IJTXCustomStepFeedback ipFeedback);
        object[] InvokeEditor(int hWndParent, object[] argsIn);
        void OnCreate(IJTXDatabase database);
        bool ValidateArguments(ref object[] argv);
    }

    public enum jtxCustomStepMessageType
    {
        jtxCustomStepMessageTypeInformation,
        jtxCustomStepMessageTypeWarning,
        jtxCustomStepMessageTypeError
    }

    public interface IJTXCustomStepFeedback
    {
        void AddMessage(jtxCustomStepMessageType type, string message);
    }

    /// <summary>Prints each message the step reports.</summary>
    public class JTXCustomStepFeedback : IJTXCustomStepFeedback
    {
        public void AddMessage(jtxCustomStepMessageType type, string message)
        {
            Console.WriteLine("feedback " + type.ToString().Replace("jtxCustomStepMessageType", "").ToLower() + ": " + message);
        }
    }

    public interface IJTXQuestionStepDropDownForm
    {
        string ShowQuestion(string stQuestion, string stResponses, out int pResponse, out string pNote);
    }

    public interface IJTXApplication
    {
        IJTXDatabase Database { get; }
    }

    /// <summary>Thrown by the extension when the map's data could not be repointed.</summary>
    public class RepointDataException : Exception
    {
        public RepointDataException(string message) : base(message) { }
    }

    public interface IJTXExtension { }

    public interface IJTXExtension4 : IJTXExtension
    {
        void SetValue(string key, object value);
        void PrepareMXD();
    }

    #region Export and import

    public interface IJTXXMLCustomStepObject
    {
        object[] Serialize(IJTXXMLStreamWriter ipXmlStreamWriter, ref object[] argv);
        object[] Deserialize(IJTXXMLStreamReader ipXmlStreamReader, bool bPersistUpdates, ref object[] argv);
    }

    public interface IJTXXMLStreamWriter
    {
        void AddJTXObject(string type, object obj);
    }

    public interface IJTXXMLStreamReader
    {
        object GetJTXObject(string type);
    }

    /// <summary>Writes the configuration objects of a step into one XML document.</summary>
    public class JTXXMLStreamWriter : IJTXXMLStreamWriter
    {
        public XElement Root { get; private set; }

        public JTXXMLStreamWriter()
        {
            Root = new XElement("export");
        }

        public void AddJTXObject(string type, object obj)
        {
            var map = obj as JTXMap;
            if (map != null)
            {
                Root.Add(new XElement(type, new XElement(map.Element)));
                return;
            }
            var set = (IJTXTaskAssistantWorkflowRecordSet)obj;
            var element = new XElement(type);
            for (var record = set.Next() as JTXTaskAssistantWorkflowRecord; record != null; record = set.Next() as JTXTaskAssistantWorkflowRecord)
                element.Add(new XElement(record.Element));
            Root.Add(element);
        }
    }

    /// <summary>
    /// Reads the objects of an export back; with a database given, each object read is merged
    /// into it (a map by name, a task workflow record by alias).
    /// </summary>
    public class JTXXMLStreamReader : IJTXXMLStreamReader
    {
        readonly XElement m_root;
        readonly JTXDatabase m_database;

        public JTXXMLStreamReader(XElement root, JTXDatabase database)
        {
            m_root = root;
            m_database = database;
        }

        public object GetJTXObject(string type)
        {
            XElement element = m_root.Element(type);
            if (element == null)
                throw new KeyNotFoundException("No " + type + " in the import");
            List<XElement> items = element.Elements().ToList();
            if (m_database != null)
            {
                foreach (XElement item in items)
                    m_database.Merge(item, item.Name == "map" ? "name" : "alias");
            }
            if (type == "JTXMap")
                return new JTXMap(items[0]);
            return new JTXTaskAssistantWorkflowRecordSet(items);
        }
    }

    #endregion

    #region Replication

    public interface IJTXCallJTXServer
    {
        void InitializeLogging(IJTXLogUtilities pLog);
        string ExportDatabase(string strServerURL, IJTXCustomStepFeedback ipFeedback);
        string ExportDatabaseSince(string strServerURL, DateTime dtSince, IJTXCustomStepFeedback ipFeedback);
        DateTime ImportDatabase(string strServerURL, bool bMerge, string strJXL, IJTXCustomStepFeedback ipFeedback);
        int DeleteReplicationInfo(string strServerURL);
        IJTXReplicationNodeSet GetReplicationNodes(string strServerURL, IJTXCustomStepFeedback ipFeedback);
        int CleanupReplicationOutput(string stServerURL, string stOutputFile);
        int CreateJobReplicas(string strServerURL);
        int SynchronizeJobReplicas(string strServerURL);
    }

    public interface IJTXReplicationNode
    {
        int ID { get; }
        string Name { get; }
        string ServerURL { get; }
        bool IsParent { get; }
        bool IsConnected { get; }
        DateTime LastSync { get; }
    }

    public interface IJTXReplicationNodeEdit
    {
        int ID { set; }
        string Name { set; }
        string ServerURL { set; }
        bool IsParent { set; }
        bool IsConnected { set; }
        DateTime LastSync { set; }
    }

    public interface IJTXReplicationNodeSet
    {
        int Count { get; }
        IJTXReplicationNode get_Item(int index);
    }

    public interface IJTXReplicationNodeSetEdit
    {
        void Add(IJTXReplicationNode node);
    }

    public class JTXReplicationNodeClass : IJTXReplicationNode, IJTXReplicationNodeEdit
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string ServerURL { get; set; }
        public bool IsParent { get; set; }
        public bool IsConnected { get; set; }
        public DateTime LastSync { get; set; }
    }

    public class JTXReplicationNodeSetClass : IJTXReplicationNodeSet, IJTXReplicationNodeSetEdit
    {
        readonly List<IJTXReplicationNode> m_nodes = new List<IJTXReplicationNode>();

        public int Count { get { return m_nodes.Count; } }
        public IJTXReplicationNode get_Item(int index) { return m_nodes[index]; }
        public void Add(IJTXReplicationNode node) { m_nodes.Add(node); }
    }

    #endregion
}
