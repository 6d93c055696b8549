/*
 * Runs a geoprocessing tool as a job step. Execute resolves the toolbox path from the step
 * arguments and opens the tool through GetGPTool. It then checks out each requested extension
 * licence, writes the param overrides into the tool's parameter array and runs the tool. With
 * attach given, it also saves the tool's messages to a temporary log, attaches that log to the job
 * and deletes the file. OnCreate must run before an Execute that attaches, because the job is read
 * through the database that OnCreate stores.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTX.Utilities;
using JTXDesktopSteps.EditorForms;
using JTXDesktopSteps.Properties;
using Microsoft.Win32;

namespace JTXDesktopSteps
{
    /// <summary>
    /// Runs a geoprocessing tool from a toolbox, with the parameter overrides, licences and log
    /// attachment that LaunchGPToolArgEditor configures.
    /// </summary>
    [Guid("3A6C2F1E-7B4D-4C8A-9E21-5D0F8B6A4C37")]
    public class LaunchGPTool : IJTXCustomStep
    {
        #region COM Registration Function(s)
        [ComRegisterFunction]
        private static void Reg(string regKey)
        {
            JTXUtilities.RegisterJTXCustomStep(regKey);
        }

        [ComUnregisterFunction]
        private static void Unreg(string regKey)
        {
            JTXUtilities.UnregisterJTXCustomStep(regKey);
        }
        #endregion

        /// <summary>
        /// The argument names as LaunchGPToolArgEditor writes them.
        /// </summary>
        private readonly string[] m_expectedArgs = { "toolbox", "toolboxpath", "tool", "license", "attach", "param" };
        /// <summary>
        /// Stays null until OnCreate runs; only the attach path in Execute reads it.
        /// </summary>
        private IJTXDatabase m_database = null;

        #region IJTXCustomStep Members

        public string ArgumentDescriptions
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // Each resource text goes through FormatArgDescription and is then used as a
                // composite format string whose one argument is the argument's name.
                sb.AppendFormat(TextUtilities.FormatArgDescription(Resources.ArgLaunchGPToolboxName), "toolbox");
                sb.AppendFormat(TextUtilities.FormatArgDescription(Resources.ArgLaunchGPToolboxPath), "toolboxpath");
                sb.AppendFormat(TextUtilities.FormatArgDescription(Resources.ArgLaunchGPDisplayName), "tool");
                sb.AppendFormat(TextUtilities.FormatArgDescription(Resources.ArgLaunchGPParamOverrides), "param");
                sb.AppendFormat(TextUtilities.FormatArgDescription(Resources.ArgLaunchGPAttachLog), "attach");
                return sb.ToString();
            }
        }

        /// <summary>
        /// Resolves and runs the tool. Returns 1 when the tool ran, 0 when it could not be run; the
        /// reason goes to the feedback.
        /// </summary>
        public int Execute(int jobID, int stepID, ref object[] argv, ref IJTXCustomStepFeedback ipFeedback)
        {
            string strValue;
            string strToolboxPath = "";
            // toolboxpath wins when both arguments are given; with neither, the empty path is
            // passed to GetGPTool as it is.
            if (StepUtilities.GetArgument(ref argv, "toolboxpath", true, out strValue))
            {
                strToolboxPath = strValue;
            }
            else if (StepUtilities.GetArgument(ref argv, "toolbox", true, out strValue))
            {
                // A bare toolbox name lives in the system toolbox folder
                RegistryKey esriRegKey = Registry.LocalMachine.OpenSubKey(Constants.SOFTWARE_ARCGIS_KEY);
                string strInstallDir = (string)(esriRegKey.GetValue(Constants.ARCGIS_INSTALLDIR_KEY));
                esriRegKey.Close();
                // Example: toolbox Analysis with install folder D:\Install gives
                // D:\Install\ArcToolbox\Toolboxes\Analysis.tbx.
                strToolboxPath = Path.Combine(Path.Combine(strInstallDir, "ArcToolbox\\Toolboxes"), strValue + ".tbx");
            }

            string strTool;
            StepUtilities.GetArgument(ref argv, "tool", true, out strTool);

            IGPTool tool = null;
            try
            {
                tool = GetGPTool(strToolboxPath, strTool);
            }
            catch (Exception ex)
            {
                // GetGPTool wraps every error, so the feedback gets the GPToolRetrieveError text,
                // not the underlying cause.
                return Fail(ipFeedback, ex.Message);
            }

            // Check out every extension the tool needs; the codes are written as integers
            string[] licenses;
            // Each license argument holds one code. The codes are checked out in the order given,
            // and the step stops at the first one that fails.
            StepUtilities.GetArguments(ref argv, "license", true, out licenses);
            IAoInitialize aoInit = null;
            // global:: is needed because inside this class the name LaunchGPTool means the class,
            // not the namespace holding ExtensionCodes. The table is rebuilt from the resources on
            // every run.
            global::LaunchGPTool.ExtensionCodes codes = new global::LaunchGPTool.ExtensionCodes();
            foreach (string license in licenses)
            {
                int code;
                // Example: license=abc fails here with InvalidLicenseCode. A number with no entry
                // in the table passes this check and then fails at the next one with
                // UnknownExtension.
                if (!int.TryParse(license, out code))
                    return Fail(ipFeedback, Resources.InvalidLicenseCode);

                global::LaunchGPTool.ExtensionCode extension;
                if (!codes.Codes.TryGetValue((esriLicenseExtensionCode)code, out extension))
                    return Fail(ipFeedback, Resources.UnknownExtension);

                // The licence initializer is created only once a licence is actually requested,
                // and the later checkouts reuse it.
                if (aoInit == null)
                    aoInit = new AoInitializeClass();
                if (aoInit.CheckOutExtension(extension.Code) != esriLicenseStatus.esriLicenseCheckedOut)
                {
                    // Formatting the ExtensionCode calls its ToString, so this message names the
                    // extension by its resource text; Fail then adds the general LicenseError as a
                    // second message.
                    ipFeedback.AddMessage(jtxCustomStepMessageType.jtxCustomStepMessageTypeError, string.Format(Resources.UnableToCheckOutLicense, extension));
                    return Fail(ipFeedback, Resources.LicenseError);
                }
            }

            // Apply the overrides, matched by parameter name or display name
            string[] paramNames;
            string[] paramValues;
            // The param arguments are name/value pairs split into two parallel arrays, where
            // paramValues[j] belongs to paramNames[j].
            StepUtilities.GetDoubleArguments(ref argv, "param", true, out paramNames, out paramValues);
            // The overrides are written through this array's parameters, and the same array is the
            // one passed to Execute below.
            IArray parameters = tool.ParameterInfo;
            for (int i = 0; i < parameters.Count; i++)
            {
                IGPParameter param = (IGPParameter)parameters.get_Element(i);
                for (int j = 0; j < paramNames.Length; j++)
                {
                    // The match is case-sensitive on either name. Every matching override is
                    // applied in turn, so when two overrides hit one parameter the later one wins,
                    // and an override that matches no parameter is ignored.
                    if (paramNames[j] == param.Name || paramNames[j] == param.DisplayName)
                        ((IGPParameterEdit)param).Value.SetAsText(paramValues[j]);
                }
            }

            IGPMessages messages = new GPMessagesClass();
            // No cancel tracker or environment is passed; the tool's lines collect in messages for
            // the optional log.
            tool.Execute(parameters, null, null, messages);

            // Only whether attach is present matters; its value is not read.
            if (StepUtilities.GetArgument(ref argv, "attach", true, out strValue))
            {
                // Attach the tool's messages to the job as a log file
                string logPath = Path.Combine(Path.GetTempPath(), tool.Name + "_" + jobID + ".log");
                StringBuilder log = new StringBuilder();
                for (int i = 0; i < messages.Count; i++)
                    log.AppendLine(messages.GetMessage(i));
                File.WriteAllText(logPath, log.ToString());

                // This needs the database from OnCreate. The file is deleted only after the
                // attachment has been added and the job stored.
                IJTXJob job = m_database.JobManager.GetJob(jobID);
                job.AddAttachment(logPath);
                job.Store();
                File.Delete(logPath);
            }

            return 1;
        }

        public object[] InvokeEditor(int hWndParent, object[] argsIn)
        {
            LaunchGPToolArgEditor argsFrm = new LaunchGPToolArgEditor();
            object[] args = null;

            // On cancel the incoming arguments are kept
            if (argsFrm.ShowDialog(argsIn, out args) == System.Windows.Forms.DialogResult.OK)
            {
                return args;
            }
            else
            {
                return argsIn;
            }
        }

        public void OnCreate(IJTXDatabase database)
        {
            m_database = database;
        }

        public bool ValidateArguments(ref object[] argv)
        {
            return StepUtilities.AreArgumentNamesValid(ref argv, m_expectedArgs);
        }

        #endregion

        /// <summary>
        /// Opens the toolbox file and returns the named tool; any failure gives GPToolRetrieveError.
        /// </summary>
        public static IGPTool GetGPTool(string toolboxPath, string toolName)
        {
            try
            {
                IGPUtilities utilities = new GPUtilitiesClass();
                IGPToolbox toolbox = utilities.OpenToolboxFromString(toolboxPath);
                return toolbox.OpenTool(toolName);
            }
            catch (Exception ex)
            {
                // The caught exception is kept as InnerException, while Execute shows only this
                // message.
                throw new Exception(Resources.GPToolRetrieveError, ex);
            }
        }

        private int Fail(IJTXCustomStepFeedback ipFeedback, string message)
        {
            // A null feedback is tolerated. The result is always 0, so callers can return it
            // directly as the step's outcome.
            if (ipFeedback != null)
                ipFeedback.AddMessage(jtxCustomStepMessageType.jtxCustomStepMessageTypeError, message);
            return 0;
        }
    }
}

namespace LaunchGPTool
{
    /// <summary>
    /// Every licence extension that has a display text in the resources, keyed by its code.
    /// </summary>
    public class ExtensionCodes
    {
        private readonly Dictionary<esriLicenseExtensionCode, ExtensionCode> m_codes = new Dictionary<esriLicenseExtensionCode, ExtensionCode>();

        public ExtensionCodes()
        {
            // A code is listed only if the resources hold a string keyed by its enum value's name,
            // so adding such a string is what makes a code acceptable to Execute.
            foreach (esriLicenseExtensionCode code in Enum.GetValues(typeof(esriLicenseExtensionCode)))
            {
                if (Resources.ResourceManager.GetString(code.ToString()) != null)
                    m_codes.Add(code, new ExtensionCode(code));
            }
        }

        public Dictionary<esriLicenseExtensionCode, ExtensionCode> Codes
        {
            get { return m_codes; }
        }
    }

    /// <summary>
    /// A licence extension, shown by its resource text.
    /// </summary>
    public class ExtensionCode
    {
        private readonly esriLicenseExtensionCode m_code;

        public ExtensionCode(esriLicenseExtensionCode code)
        {
            m_code = code;
        }

        public esriLicenseExtensionCode Code
        {
            get { return m_code; }
        }

        public override string ToString()
        {
            return Resources.ResourceManager.GetString(m_code.ToString());
        }
    }
}
