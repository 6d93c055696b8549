// Stand-in for the host's workflow utilities (ESRI.ArcGIS.JTX.Utilities): step registration in the
// registry, the step argument syntax (/name, /name:value, /name:value1:value2), description and
// response parsing, and the registry keys and extension keys that the steps read.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace ESRI.ArcGIS.JTX.Utilities
{
    /// <summary>
    /// Holds the registry and extension key names that the steps read, and registers a step by
    /// creating its category key under HKEY_LOCAL_MACHINE. The step utilities parse "/name",
    /// "/name:value" and "/name:first:second" arguments, matching names ordinally or ignoring case,
    /// and build those forms. The text utilities escape braces in argument descriptions and split
    /// "text=code|..." response lists at the last "=" of each entry.
    /// </summary>
    public static class Constants
    {
        public const string LOCALMACHINE_JTX_KEY = @"SOFTWARE\ESRI\JTX";
        public const string INSTALLDIR_KEY = "InstallDir";
        public const string REPLICATION_TIMEOUT_KEY = "ReplicationTimeout";
        public const string SOFTWARE_ARCGIS_KEY = @"SOFTWARE\ESRI\ArcGIS";
        public const string ARCGIS_INSTALLDIR_KEY = "InstallDir";
        public const string STORE_TA_HISTORY_KEY = "StoreTAHistory";
        public const string JOB_ID_KEY = "JobID";
        public const string MXD_IS_NEW_KEY = "MXDIsNew";
        public const string AOI_FACTOR_KEY = "AOIFactor";
        public const string NO_ZOOM_AOI_KEY = "NoZoomAOI";
        public const string NO_SHOW_AOI_KEY = "NoShowAOI";
        public const string CLIP_TO_AOI_KEY = "ClipToAOI";
        public const string NO_REPOINT_KEY = "NoRepoint";
        public const string CHANGE_VERSION_ONLY_KEY = "ChangeVersionOnly";
        public const string NO_CHANGE_VERSION_KEY = "NoChangeVersion";
        public const string SWITCH_DATA_WORKSPACE_KEY = "SwitchDataWorkspace";
        public const string NO_FIRE_EVENTS_KEY = "NoFireEvents";
        public const string TA_WORKFLOWS_KEY = "TAWorkflows";
        /// <summary>The component category under which custom steps are registered.</summary>
        public const string CUSTOM_STEP_CATEGORY = "{B8ACBDCF-5E5C-4A7C-8A4E-2B0B7C1E8F31}";
    }

    public static class JTXUtilities
    {
        /// <summary>regKey is HKEY_CLASSES_ROOT\CLSID\{guid}, as the framework hands it in.</summary>
        public static string CategoryKey(string regKey)
        {
            string clsid = regKey.Substring(regKey.LastIndexOf('\\') + 1);
            return @"SOFTWARE\Classes\CLSID\" + clsid + @"\Implemented Categories\" + Constants.CUSTOM_STEP_CATEGORY;
        }

        public static void RegisterJTXCustomStep(string regKey)
        {
            Registry.LocalMachine.CreateSubKey(CategoryKey(regKey)).Close();
        }

        public static void UnregisterJTXCustomStep(string regKey)
        {
            Registry.LocalMachine.DeleteSubKeyTree(CategoryKey(regKey), false);
        }
    }

    public static class StepUtilities
    {
        static bool Split(object arg, out string name, out string value)
        {
            name = value = null;
            string text = arg as string;
            if (text == null || !text.StartsWith("/"))
                return false;
            int colon = text.IndexOf(':');
            name = colon < 0 ? text.Substring(1) : text.Substring(1, colon - 1);
            value = colon < 0 ? "" : text.Substring(colon + 1);
            return true;
        }

        static string[] Values(object[] argv, string name, bool caseInsensitive)
        {
            var values = new List<string>();
            StringComparison comparison = caseInsensitive ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            foreach (object arg in argv ?? new object[0])
            {
                string argName, value;
                if (Split(arg, out argName, out value) && string.Equals(argName, name, comparison))
                    values.Add(value);
            }
            return values.ToArray();
        }

        /// <summary>True when the argument is present; value is its text ("" for a flag).</summary>
        public static bool GetArgument(ref object[] argv, string name, bool caseInsensitive, out string value)
        {
            string[] values = Values(argv, name, caseInsensitive);
            value = values.Length > 0 ? values[0] : null;
            return values.Length > 0;
        }

        public static bool GetArguments(ref object[] argv, string name, bool caseInsensitive, out string[] values)
        {
            values = Values(argv, name, caseInsensitive);
            return values.Length > 0;
        }

        /// <summary>/name:first:second, split at the first colon of the value.</summary>
        public static bool GetDoubleArguments(ref object[] argv, string name, bool caseInsensitive, out string[] firsts, out string[] seconds)
        {
            string[] values = Values(argv, name, caseInsensitive);
            firsts = values.Select(v => v.Split(new[] { ':' }, 2)[0]).ToArray();
            seconds = values.Select(v => v.Contains(":") ? v.Split(new[] { ':' }, 2)[1] : "").ToArray();
            return values.Length > 0;
        }

        /// <summary>Every argument must be written /name... with a name from names, as written.</summary>
        public static bool AreArgumentNamesValid(ref object[] argv, string[] names)
        {
            foreach (object arg in argv ?? new object[0])
            {
                string name, value;
                if (!Split(arg, out name, out value) || !names.Contains(name))
                    return false;
            }
            return true;
        }

        public static string CreateFlagArgument(string name)
        {
            return "/" + name;
        }

        public static string CreateSingleArgument(string name, string value)
        {
            return "/" + name + ":" + value;
        }

        public static string CreateDoubleArgument(string name, string first, string second)
        {
            return "/" + name + ":" + first + ":" + second;
        }
    }

    public static class TextUtilities
    {
        /// <summary>A format line "/{0}: description" for the argument's name; braces in the text stay as text.</summary>
        public static string FormatArgDescription(string description)
        {
            return "/{0}: " + description.Replace("{", "{{").Replace("}", "}}") + Environment.NewLine;
        }

        /// <summary>Parses "text=code|text=code|..." into the responses and their codes, in order.</summary>
        public static Dictionary<string, int> ParseQAResponseStream(string responses)
        {
            var result = new Dictionary<string, int>();
            foreach (string entry in responses.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = entry.LastIndexOf('=');
                result.Add(entry.Substring(0, equals), int.Parse(entry.Substring(equals + 1)));
            }
            return result;
        }
    }
}
