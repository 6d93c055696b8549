// Stand-in for the host's workflow API (ESRI.ArcGIS.JTX): the interfaces that the steps call and a
// database kept in one XML file (jobs, job types with their template map, the maps bucket, task
// workflow records and the jobs folder). The host program loads the file and saves it after a run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.JTX
{
    public interface IJTXLogUtilities
    {
        void LogMessage(int level, int id, string message);
    }

    public interface IJTXDatabase : IJTXLogUtilities
    {
        string Alias { get; }
        IJTXJobManager JobManager { get; }
        object ConfigurationManager { get; }
    }

    public interface IJTXDatabase2 : IJTXDatabase { }

    public interface IJTXDatabaseManager
    {
        IJTXDatabase GetActiveDatabase(bool refresh);
    }

    /// <summary>Hands out the database that the host program loaded.</summary>
    public class JTXDatabaseManagerClass : IJTXDatabaseManager
    {
        public IJTXDatabase GetActiveDatabase(bool refresh)
        {
            // refresh is ignored in this stub, which always returns the one database the host
            // program loaded.
            return JTXDatabase.Active;
        }
    }

    public interface IJTXJobManager
    {
        IJTXJob GetJob(int jobID);
    }

    public interface IJTXJob
    {
        string Name { get; }
        string MXDName { get; }
        IJTXJobType JobType { get; }
        bool MXDExists();
        void RetrieveMXD(string path);
        void StoreMXD(string path);
        void AddAttachment(string path);
        IPolygon AOIExtent { get; set; }
        IDictionary<string, string> ExtendedProperties { get; }
        void Store();
    }

    public interface IJTXJobType
    {
        string Name { get; }
        string RetrieveTemplateJobMapDoc();
    }

    public interface IJTXLocalSettings
    {
        string JobsPath { get; }
    }

    public interface IJTXConfiguration2
    {
        IJTXTaskAssistantWorkflowRecordSet TaskAssistantWorkflowRecords { get; }
    }

    public interface IJTXConfiguration3 : IJTXConfiguration2
    {
        IJTXMapSet JTXMaps { get; }
        IJTXMap GetJTXMap(string name);
    }

    public interface IJTXConfiguration4 : IJTXConfiguration3
    {
        IJTXTaskAssistantWorkflowRecordSet GetTaskAssistantWorkflowRecordSet(string[] aliases);
    }

    public interface IJTXMapSet
    {
        int Count { get; }
        IJTXMap this[int index] { get; }
    }

    public interface IJTXMap
    {
        string Name { get; }
        void CopyToLocation(string path);
    }

    public interface IJTXTaskAssistantWorkflowRecordSet
    {
        IJTXTaskAssistantWorkflowRecord Next();
    }

    public interface IJTXTaskAssistantWorkflowRecord
    {
        string Alias { get; }
    }

    /// <summary>
    /// The database file. Every object wraps its XML element, so what a step stores is written
    /// when the host program saves the file.
    /// </summary>
    public class JTXDatabase : IJTXDatabase2, IJTXJobManager, IJTXConfiguration4, IJTXLocalSettings
    {
        public static IJTXDatabase Active { get; set; }

        readonly string m_path;
        readonly XElement m_root;

        JTXDatabase(string path, XElement root)
        {
            m_path = path;
            m_root = root;
        }

        public static JTXDatabase Load(string path)
        {
            path = Path.GetFullPath(path);
            return new JTXDatabase(path, XDocument.Load(path).Root);
        }

        public void Save()
        {
            new XDocument(m_root).Save(m_path);
        }

        public XElement Root { get { return m_root; } }

        /// <summary>The database's name: its file.</summary>
        public string Alias { get { return m_path; } }

        /// <summary>The user the workflow system knows this session by (attribute user).</summary>
        public string CurrentUser { get { return (string)m_root.Attribute("user"); } }

        public void LogMessage(int level, int id, string message)
        {
            // level and id are ignored in this stub and every message goes to standard error,
            // whereas Workflow Manager records messages in its log according to their level.
            Console.Error.WriteLine("log: " + message);
        }

        public IJTXJobManager JobManager { get { return this; } }
        public object ConfigurationManager { get { return this; } }

        public IJTXJob GetJob(int jobID)
        {
            XElement job = m_root.Elements("job").FirstOrDefault(e => (int)e.Attribute("id") == jobID);
            return job == null ? null : new JTXJob(this, job);
        }

        public string JobsPath
        {
            get { return Path.Combine(Path.GetDirectoryName(m_path), (string)m_root.Attribute("jobsPath") ?? "jobs"); }
        }

        public IJTXTaskAssistantWorkflowRecordSet TaskAssistantWorkflowRecords
        {
            get { return new JTXTaskAssistantWorkflowRecordSet(m_root.Elements("taWorkflow")); }
        }

        public IJTXTaskAssistantWorkflowRecordSet GetTaskAssistantWorkflowRecordSet(string[] aliases)
        {
            var records = m_root.Elements("taWorkflow").Where(e => aliases.Contains((string)e.Attribute("alias"))).ToList();
            return records.Count == 0 ? null : new JTXTaskAssistantWorkflowRecordSet(records);
        }

        public IJTXMapSet JTXMaps
        {
            get { return new JTXMapSet(m_root.Elements("map").Select(e => (IJTXMap)new JTXMap(e))); }
        }

        public IJTXMap GetJTXMap(string name)
        {
            XElement map = FindMap(name);
            return map == null ? null : new JTXMap(map);
        }

        internal XElement FindMap(string name)
        {
            return m_root.Elements("map").FirstOrDefault(e => (string)e.Attribute("name") == name);
        }

        /// <summary>Adds the element, replacing the one of the same kind with the same key.</summary>
        public void Merge(XElement element, string key)
        {
            m_root.Elements(element.Name).Where(e => (string)e.Attribute(key) == (string)element.Attribute(key)).Remove();
            m_root.Add(new XElement(element));
        }
    }

    public class JTXJob : IJTXJob
    {
        readonly JTXDatabase m_database;
        readonly XElement m_job;
        IPolygon m_aoi;

        internal JTXJob(JTXDatabase database, XElement job)
        {
            m_database = database;
            m_job = job;
            m_aoi = PolygonClass.Parse((string)job.Element("aoi"));
        }

        public int ID { get { return (int)m_job.Attribute("id"); } }
        public string Name { get { return (string)m_job.Attribute("name"); } }
        public string MXDName { get { return (string)m_job.Attribute("mxdName") ?? "Job_" + ID + ".mxd"; } }

        public IJTXJobType JobType
        {
            get
            {
                string id = (string)m_job.Attribute("jobType");
                XElement type = m_database.Root.Elements("jobType").FirstOrDefault(e => (string)e.Attribute("id") == id);
                return type == null ? null : new JTXJobType(m_database, type);
            }
        }

        public bool MXDExists()
        {
            return m_job.Element("mxd") != null;
        }

        /// <summary>Writes the stored map to path; with none stored nothing is written.</summary>
        public void RetrieveMXD(string path)
        {
            if (MXDExists())
                File.WriteAllText(path, m_job.Element("mxd").Value);
        }

        public void StoreMXD(string path)
        {
            m_job.SetElementValue("mxd", File.ReadAllText(path));
        }

        /// <summary>Keeps a copy of the file's text under its name.</summary>
        public void AddAttachment(string path)
        {
            // Because the file is read as text, a binary attachment is not kept byte for byte
            // here, unlike Workflow Manager, which stores the file itself.
            m_job.Add(new XElement("attachment", new XAttribute("name", Path.GetFileName(path)), File.ReadAllText(path)));
        }

        public IPolygon AOIExtent
        {
            get { return m_aoi; }
            set { m_aoi = value; }
        }

        public IDictionary<string, string> ExtendedProperties
        {
            get { return m_job.Elements("property").ToDictionary(e => (string)e.Attribute("name"), e => (string)e.Attribute("value")); }
        }

        public void Store()
        {
            m_job.SetElementValue("aoi", m_aoi == null ? null : m_aoi.ToString());
        }
    }

    public class JTXJobType : IJTXJobType
    {
        /// <summary>The HRESULT for "file not found".</summary>
        public const int ERROR_FILE_NOT_FOUND = -2147287038;

        readonly JTXDatabase m_database;
        readonly XElement m_type;

        internal JTXJobType(JTXDatabase database, XElement type)
        {
            m_database = database;
            m_type = type;
        }

        public string Name { get { return (string)m_type.Attribute("name"); } }

        /// <summary>
        /// Copies the template map (a map in the maps bucket) to a temporary file. No template
        /// defined fails with E_FAIL; a template that is not in the bucket with "file not found".
        /// </summary>
        public string RetrieveTemplateJobMapDoc()
        {
            string template = (string)m_type.Attribute("template");
            if (string.IsNullOrEmpty(template))
                throw new COMException("No template map is defined for job type " + Name, unchecked((int)0x80004005));
            XElement map = m_database.FindMap(template);
            if (map == null)
                throw new COMException("Template map " + template + " not found", ERROR_FILE_NOT_FOUND);
            string temp = Path.GetTempFileName();
            File.WriteAllText(temp, map.Value);
            return temp;
        }
    }

    public class JTXMap : IJTXMap
    {
        readonly XElement m_map;

        public JTXMap(XElement map)
        {
            m_map = map;
        }

        public XElement Element { get { return m_map; } }
        public string Name { get { return (string)m_map.Attribute("name"); } }

        public void CopyToLocation(string path)
        {
            File.WriteAllText(path, m_map.Value);
        }
    }

    public class JTXMapSet : IJTXMapSet
    {
        readonly List<IJTXMap> m_maps;

        public JTXMapSet(IEnumerable<IJTXMap> maps)
        {
            m_maps = maps.ToList();
        }

        public int Count { get { return m_maps.Count; } }
        public IJTXMap this[int index] { get { return m_maps[index]; } }
    }

    public class JTXTaskAssistantWorkflowRecord : IJTXTaskAssistantWorkflowRecord
    {
        public JTXTaskAssistantWorkflowRecord(XElement record)
        {
            Element = record;
        }

        public XElement Element { get; private set; }
        public string Alias { get { return (string)Element.Attribute("alias"); } }
    }

    public class JTXTaskAssistantWorkflowRecordSet : IJTXTaskAssistantWorkflowRecordSet
    {
        readonly Queue<XElement> m_records;

        public JTXTaskAssistantWorkflowRecordSet(IEnumerable<XElement> records)
        {
            m_records = new Queue<XElement>(records);
        }

        public IJTXTaskAssistantWorkflowRecord Next()
        {
            return m_records.Count == 0 ? null : new JTXTaskAssistantWorkflowRecord(m_records.Dequeue());
        }
    }
}
