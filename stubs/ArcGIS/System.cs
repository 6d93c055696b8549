// Stand-in for the host's core, geometry and map document API (ESRI.ArcGIS.esriSystem, Geometry,
// Carto): identifiers, step progressors, arrays, licence extension codes and the licence check-out
// (which always refuses), polygons that keep their points, and a map document that is a small text
// file ("MAPDOCUMENT" on its first line, then key=value lines).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace ESRI.ArcGIS.esriSystem
{
    /// <summary>
    /// Declares the identifier, progressor, array, licence, polygon and map document types as plain
    /// in-memory or file-backed classes. Licence check-outs are answered locally without any
    /// licence server. A polygon keeps its points as x and y pairs and reads and writes them as "x
    /// y, x y" text in the invariant culture. A map document is a small text file with a header
    /// line, and its checks read that file.
    /// </summary>
    public interface UID
    {
        object Value { get; set; }
    }

    public class UIDClass : UID
    {
        public object Value { get; set; }
    }

    public interface IStepProgressor
    {
        int MinRange { get; set; }
        int MaxRange { get; set; }
        int StepValue { get; set; }
        int Position { get; set; }
        string Message { get; set; }
        void Step();
    }

    public interface IArray
    {
        int Count { get; }
        object get_Element(int index);
    }

    public class ArrayClass : IArray
    {
        readonly List<object> m_items = new List<object>();
        public int Count { get { return m_items.Count; } }
        public object get_Element(int index) { return m_items[index]; }
        public void Add(object item) { m_items.Add(item); }
    }

    public enum esriLicenseExtensionCode
    {
        esriLicenseExtensionCode3DAnalyst = 1,
        esriLicenseExtensionCodeAeronautical,
        esriLicenseExtensionCodeAeronauticalBasic,
        esriLicenseExtensionCodeArcMapServer,
        esriLicenseExtensionCodeArcPress,
        esriLicenseExtensionCodeArcScan,
        esriLicenseExtensionCodeBaseBISData,
        esriLicenseExtensionCodeBusiness,
        esriLicenseExtensionCodeCOGO,
        esriLicenseExtensionCodeDataInteroperability,
        esriLicenseExtensionCodeDataReViewer,
        esriLicenseExtensionCodeDefense,
        esriLicenseExtensionCodeDesigner,
        esriLicenseExtensionCodeDMTIData,
        esriLicenseExtensionCodeGeoStats,
        esriLicenseExtensionCodeHighways,
        esriLicenseExtensionCodeMLE,
        esriLicenseExtensionCodeMrSID,
        esriLicenseExtensionCodeNautical,
        esriLicenseExtensionCodeNauticalBasic,
        esriLicenseExtensionCodeNetwork,
        esriLicenseExtensionCodeProductionMapping,
        esriLicenseExtensionCodePublisher,
        esriLicenseExtensionCodeSchematics,
        esriLicenseExtensionCodeSchematicsSDK,
        esriLicenseExtensionCodeSpatialAnalyst,
        esriLicenseExtensionCodeStreetMap,
        esriLicenseExtensionCodeStreetMapBA,
        esriLicenseExtensionCodeSurvey,
        esriLicenseExtensionCodeTIFFLZW,
        esriLicenseExtensionCodeTracking,
        esriLicenseExtensionCodeVector,
        esriLicenseExtensionCodeWorkflowManager
    }

    public enum esriLicenseStatus
    {
        esriLicenseCheckedOut,
        esriLicenseUnavailable
    }

    public interface IAoInitialize
    {
        esriLicenseStatus CheckOutExtension(esriLicenseExtensionCode code);
    }

    /// <summary>The licence manager stand-in: no licence server is reached, every check-out is refused.</summary>
    public class AoInitializeClass : IAoInitialize
    {
        public esriLicenseStatus CheckOutExtension(esriLicenseExtensionCode code)
        {
            // Every check-out is refused here, whatever the code; the real licence manager returns
            // esriLicenseCheckedOut when a licence for the extension is available.
            return esriLicenseStatus.esriLicenseUnavailable;
        }
    }
}

namespace ESRI.ArcGIS.Geometry
{
    public interface IPolygon
    {
        int PointCount { get; }
        void AddPoint(double x, double y);
        void QueryPoint(int index, out double x, out double y);
    }

    /// <summary>A polygon written as "x y, x y, ...".</summary>
    public class PolygonClass : IPolygon
    {
        readonly List<double[]> m_points = new List<double[]>();

        public int PointCount { get { return m_points.Count; } }

        public void AddPoint(double x, double y)
        {
            m_points.Add(new[] { x, y });
        }

        public void QueryPoint(int index, out double x, out double y)
        {
            x = m_points[index][0];
            y = m_points[index][1];
        }

        public static IPolygon Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            var polygon = new PolygonClass();
            foreach (string point in text.Split(','))
            {
                string[] xy = point.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                polygon.AddPoint(double.Parse(xy[0], CultureInfo.InvariantCulture), double.Parse(xy[1], CultureInfo.InvariantCulture));
            }
            return polygon;
        }

        public override string ToString()
        {
            return string.Join(", ", m_points.Select(p => p[0].ToString(CultureInfo.InvariantCulture) + " " + p[1].ToString(CultureInfo.InvariantCulture)));
        }
    }
}

namespace ESRI.ArcGIS.Carto
{
    public interface IMapDocument
    {
        void New(string path);
        void Save(bool useRelativePaths, bool createThumbnail);
        void Close();
        bool get_IsPresent(string path);
        bool get_IsMapDocument(string path);
        bool get_IsReadOnly(string path);
        bool get_IsRestricted(string path);
        bool get_IsPasswordProtected(string path);
    }

    public class MapDocumentClass : IMapDocument
    {
        public const string Header = "MAPDOCUMENT";
        string m_path;

        public void New(string path) { m_path = path; }

        public void Save(bool useRelativePaths, bool createThumbnail)
        {
            // Only a header and a title line go into a text file here, and both flags are ignored;
            // the real map document saves a binary map file.
            File.WriteAllText(m_path, Header + "\ntitle=" + Path.GetFileNameWithoutExtension(m_path) + "\n");
        }

        public void Close() { m_path = null; }

        static string[] Lines(string path)
        {
            return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        }

        public bool get_IsPresent(string path) { return File.Exists(path); }
        public bool get_IsMapDocument(string path) { return Lines(path).FirstOrDefault() == Header; }
        public bool get_IsReadOnly(string path) { return (File.GetAttributes(path) & FileAttributes.ReadOnly) != 0; }
        public bool get_IsRestricted(string path) { return Lines(path).Contains("restricted=true"); }
        public bool get_IsPasswordProtected(string path) { return Lines(path).Any(l => l.StartsWith("password=")); }
    }
}

// Imported by the project's files with nothing used from them yet.
namespace ESRI.ArcGIS.ArcMapUI { class Namespace { } }
namespace ESRI.ArcGIS.JTXUI.JTXJobView { class Namespace { } }
namespace ESRI.ArcGIS.GeoprocessingUI { class Namespace { } }
namespace ESRI.ArcGIS.Geodatabase { class Namespace { } }
namespace ESRI.ArcGIS.Display { class Namespace { } }
namespace ESRI.ArcGIS.Output { class Namespace { } }
namespace ESRI.ArcGIS.DataSourcesGDB { class Namespace { } }
