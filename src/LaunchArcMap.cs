/*
 * Launches a job's map document in ArcMap as a workflow step and stores the edited map back when
 * the application closes. Execute reads the step arguments and calls GetMXDSource to put a local
 * copy of the map in the jobs folder. It then validates that copy and either starts a new ArcMap
 * process or reuses a running one, waiting until the job tracking toolbar appears. The options go
 * to the extension through SetValue before PrepareMXD runs, and PrepareMXD reads m_doc, m_ext and
 * m_bStoreTAHistory, which Execute sets first. Serialize and Deserialize carry the alternate map
 * and Task Assistant workflows named by the arguments.
 */
using System;

using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTX.Utilities;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.JTXUI;
using ESRI.ArcGIS.JTXUI.JTXJobView;

using JTXDesktopSteps.EditorForms;
using System.IO;
using System.Runtime.InteropServices;
using JTXDesktopSteps.Properties;
using System.Collections.Generic;
using System.Text;
using System.Security.AccessControl;
using ESRI.ArcGIS.GeoprocessingUI;

namespace JTXDesktopSteps
{
    /// <summary>
    /// A workflow custom step registered for COM under this GUID. It also implements XML
    /// serialization of the map and Task Assistant objects its arguments refer to.
    /// </summary>
    [Guid("F938CA92-4DB1-421a-BD8E-3E39FBEFDB64")]
    public class LaunchArcMap : IJTXCustomStep, IJTXXMLCustomStepObject
    {
        /// <summary>
        /// Compared with COMException.ErrorCode in GetMXDSource, so that a COM failure with this
        /// code becomes a FileNotFoundException with a readable message.
        /// </summary>
        const int ERROR_FILE_NOT_FOUND = -2147287038;
        /// <summary>
        /// Kept as a field rather than a local because PrepareMXD reads it, and PrepareMXD can run
        /// later from the OpenDocument event of an already running ArcMap.
        /// </summary>
        bool m_bStoreTAHistory = false;

        #region COM Registration Function(s)
        [ComRegisterFunction]
        private static void Reg(string regKey)
        {
            // Register the Job Type JTX step into the Category "Custom Step Objects for JTX"
            JTXUtilities.RegisterJTXCustomStep(regKey);

        }

        [ComUnregisterFunction]
        private static void Unreg(string regKey)
        {
            // Reverses the registration that Reg performs for the same key.
            JTXUtilities.UnregisterJTXCustomStep(regKey);
        }
        #endregion

        /// <summary>
        /// Builds the single table from argument kinds to their command-line names; every lookup,
        /// description and validation in the class goes through it. Adding a duplicate key would
        /// throw, so each enum value appears once.
        /// </summary>
        public LaunchArcMap()
        {
            m_expectedArgs = new Dictionary<Args, string>();
            m_expectedArgs.Add(Args.GUID, "guid");
            m_expectedArgs.Add(Args.AOIFactor, "aoifactor");
            m_expectedArgs.Add(Args.NoChangeVersion, "nochangeversion");
            m_expectedArgs.Add(Args.NoZoomAOI, "nozoomaoi");
            m_expectedArgs.Add(Args.MXDFolder, "mxdfolder");
            m_expectedArgs.Add(Args.NoSaveMXD, "nosavemxd");
            m_expectedArgs.Add(Args.MXD, "mxd");
            m_expectedArgs.Add(Args.TAW, "taworkflow");
            m_expectedArgs.Add(Args.ClipToAOI, "cliptoaoi");
            m_expectedArgs.Add(Args.UseExistingAM, "useexisting");
            m_expectedArgs.Add(Args.NoWaitAM, "nowait");
            // This name is mixed case, unlike the others, and must be typed as written wherever
            // arguments are matched against these names.
            m_expectedArgs.Add(Args.SwitchDataWorkspace, "switchDataWS");
            m_expectedArgs.Add(Args.StoreTAHistory, "storetahistory");
            m_expectedArgs.Add(Args.NoFireEvents, "nofireevents");
            m_expectedArgs.Add(Args.NoRepoint, "norepoint");
            m_expectedArgs.Add(Args.NoShowAOI, "noshowaoi");
            m_expectedArgs.Add(Args.ChangeVersionOnly, "changeversiononly");

        }

        #region IJTXCustomStep Members

        /// <summary>
        /// This property is a human readable description of the required arguments.
        /// </summary>
        public string ArgumentDescriptions
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // Each entry formats a resource text with the argument name or names that it
                // describes.
                sb.AppendFormat(TextUtilities.FormatArgDescription(Resources.ArgLaunchArcMapGUID), m_expectedArgs[Args.GUID]);
                sb.AppendFormat(TextUtilities.FormatArgDescription(Resources.ArgLaunchArcMapZoomFactor), m_expectedArgs[Args.AOIFactor]);
                sb.AppendFormat(TextUtilities.FormatArgDescription(Resources.ArgLaunchArcMapNoRepoint), m_expectedArgs[Args.NoRepoint]);
                sb.AppendFormat(TextUtilities.FormatArgDescription(Resources.ArgLaunchArcMapSimpleRepoint), m_expectedArgs[Args.ChangeVersionOnly]);
                sb.AppendFormat(TextUtilities.FormatArgDescription(Resources.ArgLaunchArcMapNoZoom), m_expectedArgs[Args.NoZoomAOI]);
                sb.AppendFormat(TextUtilities.FormatArgDescription(Resources.ArgLaunchArcMapSharedFolder), m_expectedArgs[Args.MXDFolder]);
                sb.AppendFormat(TextUtilities.FormatArgDescription(Resources.ArgLaunchArcMapNoStore), m_expectedArgs[Args.NoSaveMXD]);
                sb.AppendFormat(TextUtilities.FormatArgDescription(Resources.ArgLaunchArcMapAlternate), m_expectedArgs[Args.MXD]);
                sb.AppendFormat(TextUtilities.FormatArgDescription(Resources.ArgLaunchArcMapTAM), m_expectedArgs[Args.TAW]);
                // Passes two names, because this option is described together with the taworkflow
                // argument.
                sb.AppendFormat(TextUtilities.FormatArgDescription(Resources.ArgLaunchArcMapTAHistory), m_expectedArgs[Args.TAW], m_expectedArgs[Args.StoreTAHistory]);
                sb.AppendFormat(TextUtilities.FormatArgDescription(Resources.ArgLaunchArcMapClip), m_expectedArgs[Args.ClipToAOI]);
                sb.AppendFormat(TextUtilities.FormatArgDescription(Resources.ArgLaunchArcMapNoShowAOI), m_expectedArgs[Args.NoShowAOI]);
                sb.AppendFormat(TextUtilities.FormatArgDescription(Resources.ArgLaunchArcMapUseExisting), m_expectedArgs[Args.UseExistingAM]);
                sb.AppendFormat(TextUtilities.FormatArgDescription(Resources.ArgLaunchArcMapNoWait), m_expectedArgs[Args.NoWaitAM]);
                sb.AppendFormat(TextUtilities.FormatArgDescription(Resources.ArgLaunchArcMapNoChangeVer), m_expectedArgs[Args.NoChangeVersion]);
                sb.AppendFormat(TextUtilities.FormatArgDescription(Resources.ArgLaunchArcMapSwitch), m_expectedArgs[Args.SwitchDataWorkspace]);
                return sb.ToString();
            }
        }

        /// <summary>
        /// Opens the job's map in the map application, prepared by the JTX extension with the
        /// step's options. Unless nowait is given, it then waits for the application to close and
        /// stores the map back to the job, or to the shared folder. Returns 1 when the map was
        /// launched; an error shows its message and returns ExitOnError's -1.
        /// </summary>
        public int Execute(int jobID, int stepID, ref object[] argv, ref IJTXCustomStepFeedback ipFeedback)
        {
            // Scratch output for flag arguments; only the bool result of GetArgument is used for
            // those.
            string value = null;
            // The zoom factor stays 1 when it is absent or does not parse, as in the editor
            double aoiFactor = 1.0;
            double parsedFactor;
            // Both the lookup and the parse must succeed. For example, "aoifactor=abc" fails
            // TryParse and leaves the factor at 1.0.
            if (StepUtilities.GetArgument(ref argv, m_expectedArgs[Args.AOIFactor], true, out value) && Double.TryParse(value, out parsedFactor))
                aoiFactor = parsedFactor;
            bool noZoomAOI = StepUtilities.GetArgument(ref argv, m_expectedArgs[Args.NoZoomAOI], true, out value);
            bool noRepoint = StepUtilities.GetArgument(ref argv, m_expectedArgs[Args.NoRepoint], true, out value);
            bool changeVersionOnly = StepUtilities.GetArgument(ref argv, m_expectedArgs[Args.ChangeVersionOnly], true, out value);
            bool noChangeVersion = StepUtilities.GetArgument(ref argv, m_expectedArgs[Args.NoChangeVersion], true, out value);
            bool switchDataWorkspace = StepUtilities.GetArgument(ref argv, m_expectedArgs[Args.SwitchDataWorkspace], true, out value);
            bool noSaveMXD = StepUtilities.GetArgument(ref argv, m_expectedArgs[Args.NoSaveMXD], true, out value);
            bool clipToAOI = StepUtilities.GetArgument(ref argv, m_expectedArgs[Args.ClipToAOI], true, out value);
            bool noShowAOI = StepUtilities.GetArgument(ref argv, m_expectedArgs[Args.NoShowAOI], true, out value);
            bool useExisting = StepUtilities.GetArgument(ref argv, m_expectedArgs[Args.UseExistingAM], true, out value);
            bool noWait = StepUtilities.GetArgument(ref argv, m_expectedArgs[Args.NoWaitAM], true, out value);
            bool noFireEvents = StepUtilities.GetArgument(ref argv, m_expectedArgs[Args.NoFireEvents], true, out value);
            // Stored on the instance so PrepareMXD can force Task Assistant history storage when
            // it runs.
            m_bStoreTAHistory = StepUtilities.GetArgument(ref argv, m_expectedArgs[Args.StoreTAHistory], true, out value);
            string sharepath = null;
            // The string arguments stay null when absent, and later code tests them with
            // IsNullOrEmpty.
            StepUtilities.GetArgument(ref argv, m_expectedArgs[Args.MXDFolder], true, out sharepath);
            string altpath = null;
            StepUtilities.GetArgument(ref argv, m_expectedArgs[Args.MXD], true, out altpath);
            string guid = null;
            StepUtilities.GetArgument(ref argv, m_expectedArgs[Args.GUID], true, out guid);
            string[] taWorkflows;
            // taworkflow may repeat, so all its values are collected into one array.
            StepUtilities.GetArguments(ref argv, m_expectedArgs[Args.TAW], true, out taWorkflows);

            IJTXJob job = m_database.JobManager.GetJob(jobID);
            string mxdsource = null;
            IApplication app = null;

            // Three stages, each marked by one IncrementProgressDialog call below, so the bar
            // reaches its maximum of 3 at the last one.
            m_progressDialog = CreateProgressDialog(3);
            try
            {
                IncrementProgressDialog(m_progressDialog, Resources.ProgressGettingSource);
                bool isnew;
                // isnew tells the extension whether the map came from a template, alternate or
                // blank document rather than from an existing job map.
                GetMXDSource(job, sharepath, altpath, out isnew, out mxdsource);
                // Fails before anything is launched if the local copy is missing, not a map
                // document, read-only, restricted or password protected.
                ValidateMXDAccessibility(new MapDocumentClass(), mxdsource);

                IncrementProgressDialog(m_progressDialog, Resources.ProgressStartingArcMap);
                // An already running application opens the map itself, and is prepared from its
                // OpenDocument event. A new one is started on the map.
                if (useExisting)
                {
                    // With useexisting, the first entry of the running application table is taken.
                    // If the table is empty, a new process is started instead.
                    IAppROT appROT = new AppROTClass();
                    if (appROT.Count > 0)
                        app = appROT[0] as IApplication;
                }
                bool openInRunning = (app != null);
                if (!openInRunning)
                    app = StartArcMap(mxdsource);
                // Both paths wait for the job tracking toolbar, because the extension looked up
                // next must already be loaded.
                WaitForArcMap(app);

                m_doc = app.Document;
                m_ext = app.FindExtensionByName(Resources.JobTrackingExtensionName) as IJTXExtension;
                // Without the extension, nothing below can prepare the map, so this is reported
                // through ExitOnError.
                if (m_ext == null)
                    throw new Exception(Resources.UnableToEnableJTXExtension);

                // Hand the job and the options to the extension before it prepares the map
                IJTXExtension4 ext = m_ext as IJTXExtension4;
                // These values must be set before PrepareMXD runs, either directly or from the
                // event, because the extension reads them while preparing.
                ext.SetValue(Constants.JOB_ID_KEY, jobID);
                ext.SetValue(Constants.MXD_IS_NEW_KEY, isnew);
                ext.SetValue(Constants.AOI_FACTOR_KEY, aoiFactor);
                ext.SetValue(Constants.NO_ZOOM_AOI_KEY, noZoomAOI);
                ext.SetValue(Constants.NO_SHOW_AOI_KEY, noShowAOI);
                ext.SetValue(Constants.CLIP_TO_AOI_KEY, clipToAOI);
                ext.SetValue(Constants.NO_REPOINT_KEY, noRepoint);
                ext.SetValue(Constants.CHANGE_VERSION_ONLY_KEY, changeVersionOnly);
                ext.SetValue(Constants.NO_CHANGE_VERSION_KEY, noChangeVersion);
                ext.SetValue(Constants.SWITCH_DATA_WORKSPACE_KEY, switchDataWorkspace);
                ext.SetValue(Constants.NO_FIRE_EVENTS_KEY, noFireEvents);
                // Multiple workflows are joined into one value; for example, workflows A and B
                // become "A;B".
                ext.SetValue(Constants.TA_WORKFLOWS_KEY, string.Join(";", taWorkflows));

                IncrementProgressDialog(m_progressDialog, Resources.ProgressWaitingArcMap);
                if (openInRunning)
                {
                    // The delegate is kept in a field so that OnOpenDocPrepareMXD can detach
                    // exactly the same instance afterwards.
                    m_openDocEventPrepareMXD = new IDocumentEvents_OpenDocumentEventHandler(OnOpenDocPrepareMXD);
                    ((IDocumentEvents_Event)m_doc).OpenDocument += m_openDocEventPrepareMXD;
                    // The handler is attached before the open call, so the OpenDocument event from
                    // this call reaches it.
                    app.OpenDocument(mxdsource);
                }
                else
                {
                    // A newly started process was given the map on its command line and has
                    // already opened it, so preparation can run right away.
                    PrepareMXD();
                }

                if (!string.IsNullOrEmpty(guid))
                {
                    UID uid = new UIDClass();
                    uid.Value = guid;
                    // Runs the command whose UID was supplied in the guid argument, after the map
                    // has been prepared.
                    m_doc.CommandBars.Find(uid, false, false).Execute();
                }
            }
            catch (Exception ex)
            {
                // The dialog is hidden on both exits of the try block before control returns.
                m_progressDialog.HideDialog();
                return ExitOnError(ex.Message);
            }
            m_progressDialog.HideDialog();

            // With nowait, the step finishes at once: it neither waits for ArcMap to close nor
            // stores the map.
            if (noWait)
                return 1;

            try
            {
                // Polled, since the application may not be a child of this process
                m_database.LogMessage(5, 500, "Waiting for ArcMap to close");
                // Looks up the process by the id ArcMap reports through IMultiThreadedApplication,
                // then polls it every 500 ms.
                System.Diagnostics.Process arcmap = System.Diagnostics.Process.GetProcessById(((IMultiThreadedApplication)app).GetProcessID());
                while (!arcmap.HasExited)
                    System.Threading.Thread.Sleep(500);
            }
            catch (ArgumentException)
            {
                // The process has already gone
            }

            // The map is saved only after ArcMap has exited. With a shared folder it overwrites
            // the copy named MXDName there; otherwise it goes back into the job.
            if (!noSaveMXD)
            {
                try
                {
                    if (!string.IsNullOrEmpty(sharepath))
                        File.Copy(mxdsource, Path.Combine(sharepath, job.MXDName), true);
                    else
                        job.StoreMXD(mxdsource);
                    m_database.LogMessage(5, 500, "Stored the Job MXD from " + mxdsource);
                }
                catch (Exception ex)
                {
                    return ExitOnError(ex.Message);
                }
            }

            return 1;
        }

        #endregion

        #region IJTXCustomStepUI Members

        /// <summary>
        /// Invokes an editor form that allows a user to configure the arguments to this custom step.
        /// </summary>
        /// <param name="hWndParent">The window handle of the host (JTX Visual Editor)</param> 
        /// <param name="argsIn">The initial arguments from the host.  The editor should initialize it's form elements using these arguments</param>
        /// <returns>The resulting arguments, formatted so as to be compatible with the IJTXCustomStepArgumentChecking interface.</returns>
        public object[] InvokeEditor(int hWndParent, object[] argsIn)
        {
            // Resolves the database from either source, so the editor can list choices whether or
            // not OnCreate has run.
            IJTXDatabase database = null;

            if (m_database == null)
            {
                //called from designer
                IJTXDatabaseManager dbMgr = new JTXDatabaseManagerClass();
                database = dbMgr.GetActiveDatabase(false);
            }
            else
            {
                //called from desktop.
                database = m_database;
            }

            // The form gets the same name table, so arguments it produces use the names that
            // Execute and ValidateArguments expect.
            LaunchArcMapArgEditor argsFrm = new LaunchArcMapArgEditor(database, m_expectedArgs);
            object[] args = null;

            if (argsFrm.ShowDialog(argsIn, out args) == System.Windows.Forms.DialogResult.OK)
            {
                return args;
            }
            else
            {
                // On cancel, the incoming arguments are returned unchanged, leaving the step
                // configuration as it was.
                return argsIn;
            }
        }

        #endregion

        #region IJTXCustomStepArgumentChecking Members

        public void OnCreate(IJTXDatabase database)
        {

            // Held as IJTXDatabase2. Every other method uses this field, so OnCreate must run
            // before Execute or Serialize.
            m_database = database as IJTXDatabase2;
        }

        public bool ValidateArguments(ref object[] argv)
        {
            // Collects every known argument name, all 17 entries of the table, as the allowed set.
            string[] names = new string[m_expectedArgs.Count];
            int count = 0;
            foreach(string value in m_expectedArgs.Values)
            {
                names[count++] = value;
            }
            string value1 = null;
            // nowait and useexisting together are rejected outright, before the names are checked.
            if (StepUtilities.GetArgument(ref argv, m_expectedArgs[Args.NoWaitAM], true, out value1) &&
                StepUtilities.GetArgument(ref argv, m_expectedArgs[Args.UseExistingAM], true, out value1))
                return false;

            // Otherwise valid only when every given argument uses a name from the table.
            return StepUtilities.AreArgumentNamesValid(ref argv, names);
        }

        #endregion

        /// <summary>
        /// Filled once in the constructor and never changed afterwards.
        /// </summary>
        private Dictionary<Args, string> m_expectedArgs = null;

        public enum Args : int
        {
            GUID,
            AOIFactor,
            NoChangeVersion,
            NoZoomAOI,
            MXDFolder,
            NoSaveMXD,
            MXD,
            TAW,
            ClipToAOI,
            UseExistingAM,
            NoWaitAM,
            SwitchDataWorkspace,
            StoreTAHistory,
            NoFireEvents,
            NoRepoint,
            NoShowAOI,
            ChangeVersionOnly
        }

        /// <summary>
        /// Set by OnCreate.
        /// </summary>
        private IJTXDatabase2 m_database = null;
        private IProgressDialog2 m_progressDialog = null;
        /// <summary>
        /// The document of the launched or reused ArcMap, set in Execute. The event handler and
        /// PrepareMXD use it.
        /// </summary>
        private IDocument m_doc = null;
        private IDocumentEvents_OpenDocumentEventHandler m_openDocEventPrepareMXD = null;
        /// <summary>
        /// Found by name in Execute. PrepareMXD casts it to IJTXExtension4.
        /// </summary>
        private IJTXExtension m_ext = null;


        /// <summary>
        /// Blocks until the job tracking toolbar can be found in the application's command bars,
        /// sleeping 500 ms between tries.
        /// </summary>
        private void WaitForArcMap(IApplication app)
        {
            m_database.LogMessage(5, 500, "Sleeping while waiting for ArcMap UI to be initialized");
            // Wait for the ArcMap App to load and the JTX Extension to be initialized
            bool waiting = true;
            ICommandBars cmdBarsTemp = null;
            try
            {
                // If the command bars cannot be read at all, the wait is skipped and Execute
                // continues at once.
                cmdBarsTemp = app.Document.CommandBars;
            }
            catch
            {
                waiting = false;
            }
            // The loop has no time limit; it ends only when Find returns a toolbar.
            while (waiting)
            {
                try
                {
                    UID uid = new UIDClass();
                    uid.Value = "ESRI.ArcGIS.JTXExt.JtxToolbar";
                    // Find throwing or returning no item is taken to mean the extension is not
                    // loaded yet. Only a found toolbar ends the wait.
                    waiting = cmdBarsTemp.Find(uid, false, false) == null;
                    if (waiting)
                        System.Threading.Thread.Sleep(500);
                }
                catch
                {
                    System.Threading.Thread.Sleep(500);
                }
            }
            m_database.LogMessage(5, 500, "Finished sleeping");
        }

        /// <summary>
        /// Runs once when the reused ArcMap opens the job map, and prepares it there.
        /// </summary>
        private void OnOpenDocPrepareMXD()
        {
            m_database.LogMessage(5, 500, "Updating document from event...");

            try
            {
                PrepareMXD();
            }
            catch (RepointDataException)
            {
                m_database.LogMessage(5, 500, "Closing document due to MXD preparation failure");
                // A failed repoint discards the job map: the document is marked clean, then
                // replaced by a new document from the first template.
                var application = m_doc.Parent;
                var templates = application.Templates;
                string templatePath = templates[0];

                IDocumentDirty2 docDirty = m_doc as IDocumentDirty2;
                docDirty.SetClean();

                // Close the current document by invoking new document w/ the first template
                application.NewDocument(false, templatePath);
            }
            finally
            {
                ((IDocumentEvents_Event)m_doc).OpenDocument -= m_openDocEventPrepareMXD;
                // Detaching in finally means preparation runs for this one open only, whether or
                // not it failed.
                m_openDocEventPrepareMXD = null;
            }
        }

        /// <summary>
        /// Asks the extension to prepare the open map with the values Execute stored, and logs how
        /// long that took.
        /// </summary>
        private void PrepareMXD()
        {
            try
            {
                DateTime start = DateTime.Now;
                m_database.LogMessage(5, 500, "Telling JTX extension to prepare the MXD..");

                var ext = m_ext as IJTXExtension4;

                // The flag is only ever set to true here; when the argument is absent, no value is
                // sent.
                if (m_bStoreTAHistory)
                {
                    // Specify that we want to force the extension to store TA history..
                    ext.SetValue(Constants.STORE_TA_HISTORY_KEY, true);
                }

                ext.PrepareMXD();
                DateTime end = DateTime.Now;
                // The duration is printed with two decimals, for example 2.5 seconds as "2.50s".
                m_database.LogMessage(5, 500, string.Format("Finished preparing MXD in {0:F}s", end.Subtract(start).TotalSeconds));

            }
            catch (RepointDataException rde)
            {
                // Repoint failures propagate: to OnOpenDocPrepareMXD, which closes the map, or to
                // Execute's catch, which reports the error.
                throw rde;
            }
            catch (Exception ex)
            {
                // Any other failure is only logged, so the map stays open as far as preparation
                // got and the step continues.
                m_database.LogMessage(5, 500, "Failed to prepare correctly " + ex.Message);
                m_database.LogMessage(5, 500, ex.StackTrace);
            }
        }
        /// <summary>
        /// Creates a spinning progress dialog whose bar runs from 0 to progressStepCount in steps
        /// of one.
        /// </summary>
        private IProgressDialog2 CreateProgressDialog(int progressStepCount)
        {
            ESRI.ArcGIS.Framework.IProgressDialogFactory pProgressDialogFactory = new ESRI.ArcGIS.Framework.ProgressDialogFactoryClass();
            // Parented to the main window of the current process.
            IProgressDialog2 progressDialog = pProgressDialogFactory.Create(null, GetApplicationHWND()) as IProgressDialog2;

            ESRI.ArcGIS.esriSystem.IStepProgressor cancelProgressbar = progressDialog as ESRI.ArcGIS.esriSystem.IStepProgressor;

            progressDialog.Animation = ESRI.ArcGIS.Framework.esriProgressAnimationTypes.esriProgressSpinning;
            progressDialog.Title = Resources.ProgressDialogTitle;
            progressDialog.Description = "Initializing.  Please wait...";
            cancelProgressbar.MinRange = 0;
            cancelProgressbar.MaxRange = progressStepCount;
            cancelProgressbar.StepValue = 1;
            cancelProgressbar.Position = 0;

            return progressDialog;
        }

        private int GetApplicationHWND()
        {
            // Is zero when the current process has no main window.
            return System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle.ToInt32();
        }

        /// <summary>
        /// Steps the bar first and then sets the message, so the text names the stage that is
        /// starting.
        /// </summary>
        private void IncrementProgressDialog(IProgressDialog2 progressDialog, string nextmsg)
        {
            ESRI.ArcGIS.esriSystem.IStepProgressor pro = progressDialog as ESRI.ArcGIS.esriSystem.IStepProgressor;
            pro.Step();
            pro.Message = nextmsg;
        }

        /// <summary>
        /// Shows the message, unless it is null or empty, and returns the step's failure code of -1
        /// in every case.
        /// </summary>
        private int ExitOnError(string err)
        {
            if (!string.IsNullOrEmpty(err))
            {
                System.Windows.Forms.MessageBox.Show(err);
            }

            return -1;
        }
        /// <summary>
        /// Returns the local jobs folder from the configuration. If that folder does not exist, it
        /// throws with the path and the database alias in the message.
        /// </summary>
        private string GetMXDTempDir()
        {
            IJTXLocalSettings ps = m_database.ConfigurationManager as IJTXLocalSettings;
            string temp = ps.JobsPath;

            if (!System.IO.Directory.Exists(temp))
            {
                throw new FileNotFoundException(string.Format(Resources.JobsFolderNotFound, temp, m_database.Alias));
            }

            return temp;
        }

        /// <summary>
        /// Produces a local copy of the job's map in the jobs folder and reports in isnew whether
        /// it is an existing job map. With a shared folder, it uses the copy there; otherwise the
        /// alternate map, the job type template or a blank document. Without a shared folder, it
        /// uses the alternate map if one is named; otherwise the job's stored map, falling back to
        /// the template or a blank document. Finally it grants the current user write access.
        /// </summary>
        private void GetMXDSource(IJTXJob job, string sharepath, string altpath, out bool isnew, out string mxdsource)
        {
            string jobmxdname = job.MXDName;
            string mxdpath = "";
            string mxddir = GetMXDTempDir();
            mxdsource = System.IO.Path.Combine(mxddir, jobmxdname);

            m_database.LogMessage(5, 500, "Getting Job MXD into " + mxdsource );

            // Before we attempt to directly delete the old mxd file, check if it exists
            // This helps prevent having to get permissions on existing files in the ES dirs
            if (File.Exists(mxdsource))
            {
                // See if we can simply delete it       
                try
                {
                    m_database.LogMessage(5, 500, "Deleting old Job MXD found at " + mxdsource);
                    // Clearing the old file matters because the File.Copy calls below do not
                    // overwrite an existing target.
                    File.Delete(mxdsource);
                    m_database.LogMessage(5, 500, "Completed deleting old Job MXD found at " + mxdsource);
                }
                catch (Exception)
                {
                    //Deletion failed - but not sure if we are denied access or if a different user account is locking the file.
                    //Trying to use the SetAccess rights to grant permission will fail because, the file is still in use.
                    //we'll try to expand on our unused job MXD name option
                    //Try to rename the MXD and copy it down
                    string newjobmxdname = "_" + jobmxdname;
                    // If deletion fails, a prefixed name is used instead; for example, job12.mxd
                    // becomes _job12.mxd. Any stale file under that name is removed when possible.
                    mxdsource = System.IO.Path.Combine(mxddir, newjobmxdname);

                    m_database.LogMessage(5, 500, "Unable to delete old Job MXD, renaming to " + mxdsource);

                    if (File.Exists(mxdsource))
                    {
                        try //again, in-case we are not the original user                    
                        {
                            File.Delete(mxdsource);
                        }
                        catch (Exception)
                        {
                        }
                    }

                }
            }


            m_database.LogMessage(5, 500, "Checking if you have configured a shared path..");
            if (!string.IsNullOrEmpty(sharepath))
            {
                m_database.LogMessage(5, 500, "Checking for Job MXD " + jobmxdname + " in shared path " + sharepath);
             
                if (!Directory.Exists(sharepath))
                {
                    // A shared folder that was given but does not exist stops the step instead of
                    // falling back to another source.
                    throw new FileNotFoundException(string.Format(Resources.SharePathNotFound, sharepath));
                }

                mxdpath = System.IO.Path.Combine(sharepath, jobmxdname);

                if (System.IO.File.Exists(mxdpath))
                {
                    m_database.LogMessage(5, 500, "Found the Job MXD " + jobmxdname + " in shared path " + sharepath);
                    // A map found in the shared folder is the only case in this branch that sets
                    // isnew to false.
                    System.IO.File.Copy(mxdpath, mxdsource);
                    isnew = false;
                    m_database.LogMessage(5, 500, "Copied the Job MXD " + jobmxdname + " from shared path " + sharepath + " to " + mxdsource);
                }
                else
                {
                    if (!string.IsNullOrEmpty(altpath))
                    {
                        m_database.LogMessage(5, 500, "Looking for the alternate MXD " + altpath + " in maps bucket..");

                        var confman = m_database.ConfigurationManager as IJTXConfiguration3;
                        // The alternate name is looked up among the maps stored in the
                        // configuration first, and only then as a file path.
                        var map = confman.GetJTXMap(altpath);

                        if (map != null)
                        {
                            try
                            {
                                map.CopyToLocation(mxdsource);
                            }
                            catch (COMException livex)
                            {
                                // Some wayward IJTXMap implementations throw the COM exception HRESULT for 'file not found' rather than throwing an IOException
                                if (livex.ErrorCode == ERROR_FILE_NOT_FOUND)
                                    throw new FileNotFoundException(string.Format(Resources.AltMxdNotFound, altpath), livex);

                                // Any COM error with another code is rethrown unchanged.
                                throw livex;
                            }

                            isnew = true;

                            m_database.LogMessage(5, 500, "Found the alternate MXD " + altpath + " in the map bucket and copied it into " + mxdsource);

                        }
                        else if (File.Exists(altpath))
                        {
                            m_database.LogMessage(5, 500, "Found the alternate MXD " + altpath + " in the file system..");

                            // try the file system (if we're a desktop application)
                            System.IO.File.Copy(altpath, mxdsource);
                            isnew = true;
                        }
                        else
                        {
                            // Last chance
                            throw new FileNotFoundException(string.Format(Resources.AltMxdNotFound, altpath));
                        }
                    }
                    else
                    {
                        try
                        {
                            m_database.LogMessage(5, 500, "No alternate MXD specified with the shared path " + sharepath + ", retrieving the template JobType map document..");
                            // The template is fetched to a temporary file, copied to the local
                            // name, and then the temporary file is deleted.
                            string tempPath = job.JobType.RetrieveTemplateJobMapDoc();
                            File.Copy(tempPath, mxdsource);
                            m_database.LogMessage(5, 500, "Retrieved the template JobType map document to " + tempPath + " and copied it into " + mxdsource);
                            File.Delete(tempPath);
                            m_database.LogMessage(5, 500, "Deleted the temp template JobType map document at " + tempPath);

                        }
                        catch (Exception exjt)
                        {
                            // The 'file not found' code means the template exists but cannot be
                            // read, which is reported as an error. Any other failure is taken to
                            // mean no template is defined.
                            COMException cex = exjt as COMException;
                            if (cex != null && cex.ErrorCode == ERROR_FILE_NOT_FOUND)
                                throw new FileNotFoundException(Resources.TemplateMxdNotFound, cex);

                            // The mxd template isn't defined, so just open a new map document
                            m_database.LogMessage(5, 500, "No template defined, opening blank map document");
                            IMapDocument mapdoc = new MapDocumentClass();
                            // The blank document is created, saved and closed, so a real file
                            // exists for validation and for ArcMap to open.
                            mapdoc.New(mxdsource);
                            mapdoc.Save(false, false);
                            mapdoc.Close();
                        }

                        isnew = true;
                    }
                }
            }
            else 
            {
                if (!string.IsNullOrEmpty(altpath))
                {
                    m_database.LogMessage(5, 500, "No shared path defined");
                    m_database.LogMessage(5, 500, "Looking for the alternate MXD " + altpath + " in maps bucket..");

                    var confman = m_database.ConfigurationManager as IJTXConfiguration3;
                    var map = confman.GetJTXMap(altpath);

                    if (map != null)
                    {
                        try
                        {
                            map.CopyToLocation(mxdsource);
                        }
                        catch (COMException livex)
                        {
                            // Some wayward IJTXMap implementations throw the COM exception HRESULT for 'file not found' rather than throwing an IOException
                            if (livex.ErrorCode == ERROR_FILE_NOT_FOUND)
                                throw new FileNotFoundException(string.Format(Resources.AltMxdNotFound, altpath), livex);

                            throw livex;
                        }

                        isnew = true;

                        m_database.LogMessage(5, 500, "Found the alternate MXD " + altpath + " in the map bucket and copied it into " + mxdsource);

                    }
                    else if (File.Exists(altpath))
                    {
                        m_database.LogMessage(5, 500, "Found the alternate MXD " + altpath + " in the file system..");

                        // try the file system (if we're a desktop application)
                        System.IO.File.Copy(altpath, mxdsource);
                        isnew = true;
                    }
                    else
                    {
                        // Last chance
                        throw new FileNotFoundException(string.Format(Resources.AltMxdNotFound, altpath));
                    }
                    
                }
                else
                {

                    // Read before RetrieveMXD, so isnew reflects whether the job had a stored map
                    // at all.
                    isnew = !job.MXDExists();

                    job.RetrieveMXD(mxdsource);

                    // If no file appeared after retrieval, the same fallback applies: the
                    // template, or else a blank document, with isnew forced to true.
                    if (!File.Exists(mxdsource))
                    {
                        try
                        {
                            File.Copy(job.JobType.RetrieveTemplateJobMapDoc(), mxdsource);
                            m_database.LogMessage(5, 500, "Retrieved the template JobType map document and copied it into " + mxdsource);
                        }
                        catch (Exception exjt)
                        {
                            COMException cex = exjt as COMException;
                            if (cex != null && cex.ErrorCode == ERROR_FILE_NOT_FOUND)
                                throw new FileNotFoundException(Resources.TemplateMxdNotFound, cex);

                            // The mxd template isn't defined, so just open a new map document
                            m_database.LogMessage(5, 500, "No template defined, opening blank map document");
                            IMapDocument mapdoc = new MapDocumentClass();
                            mapdoc.New(mxdsource);
                            mapdoc.Save(false, false);
                            mapdoc.Close();
                        }

                        isnew = true;
                    }
                }
            }


            try
            {
                // Adds an allow rule for Write for the current domain user, then clears attributes
                // such as read-only. Failures of either step are ignored.
                string dirUser = System.Environment.UserDomainName + "\\" + System.Environment.UserName;
                System.Security.AccessControl.FileSecurity fs = System.IO.File.GetAccessControl(mxdsource);
                System.Security.AccessControl.FileSystemAccessRule rule = new System.Security.AccessControl.FileSystemAccessRule(dirUser, System.Security.AccessControl.FileSystemRights.Write, System.Security.AccessControl.AccessControlType.Allow);
                fs.AddAccessRule(rule);
                System.IO.File.SetAccessControl(mxdsource, fs);


                // Now ensure the file is not readonly, in case persistence of attributes is better on ES file shares
                System.IO.File.SetAttributes(mxdsource, FileAttributes.Normal);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Checks, in this order, that the map is present, is a map document, and is not read-only,
        /// restricted or password protected. The first failing check throws with the path in its
        /// message.
        /// </summary>
        private void ValidateMXDAccessibility(IMapDocument mapDoc, string mxd)
        {
            Boolean result;

            result = mapDoc.get_IsPresent(mxd);
            if (!result)
            {
                throw new Exception("The following MXD is not present: " + mxd);
            }

            result = mapDoc.get_IsMapDocument(mxd);
            if (!result)
            {
                throw new Exception("The following file is not a valid map document: " + mxd);
            }

            result = mapDoc.get_IsReadOnly(mxd);
            if (result)
            {
                throw new Exception("The following map document is read-only: " + mxd);
            }

            result = mapDoc.get_IsRestricted(mxd);
            if (result)
            {
                throw new Exception("The following map document is restricted: " + mxd);
            }

            result = mapDoc.get_IsPasswordProtected(mxd);
            if (result)
            {
                throw new Exception("The following map document is password protected: " + mxd);
            }
        }

        private IApplication StartArcMap(string mxdsource)
        {
            // Find the location of the ArcMap application
            Microsoft.Win32.RegistryKey reg = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Constants.SOFTWARE_ARCGIS_KEY);
            // Appends the executable path directly to InstallDir, so the stored value has to end
            // with a separator; for example, C:\X\ gives C:\X\bin\ArcMap.exe.
            string arcmapPath = (string)reg.GetValue("InstallDir") + "bin\\ArcMap.exe";

            // Start the ArcMap process
            m_database.LogMessage(5, 500, "Attempting to start ArcMap from " + arcmapPath + " with document " + mxdsource);

            // The path is quoted so a jobs folder containing spaces reaches ArcMap as one
            // argument.
            System.Diagnostics.Process arcmap = System.Diagnostics.Process.Start(arcmapPath, "\"" + mxdsource + "\"");

            m_database.LogMessage(5, 500, "Launching ArcMap with process ID " + arcmap.Id);

            IApplication desktopApp = null;
            // Rescans the running application table every second until an entry reports this
            // process id, or until the process exits.
            while (!arcmap.HasExited)
            {
                IAppROT appROT = new AppROTClass();

                // find the AppRef that is ArcMap
                for (int i = 0; i < appROT.Count; i++)
                {
                    AppRef appRef = appROT[i];
                    var app = appRef as IMultiThreadedApplication;

                    if (app.GetProcessID() == arcmap.Id)
                    {
                        desktopApp = app as IApplication;
                        break;
                    }
                }

                if (desktopApp != null)
                    break;
                else
                    System.Threading.Thread.Sleep(1000);
            }

            // The process exited before it registered, so no application can be returned.
            if (desktopApp == null)
                throw new Exception(Resources.ErrorStartingArcMap);

            return desktopApp;
        }

        #region IJTXXMLCustomStepObject Members

        /// <summary>
        /// Writes the stored objects that the step's arguments name, so the step can be exported
        /// with them. It returns null.
        /// </summary>
        public object[] Serialize(IJTXXMLStreamWriter ipXmlStreamWriter, ref object[] argv)
        {
            // Serialize the JTXMap that we will open up as part of this step
            // And the TA Workflow Recordset that the argument specifies, if any..
            IJTXConfiguration4 confman = m_database.ConfigurationManager as IJTXConfiguration4;


            string[] names;

            // The TA workflow arg is multivalued..  
            StepUtilities.GetArguments(ref argv, m_expectedArgs[Args.TAW], true, out names);

            // We may have to do a few
            if (names != null && names.Length > 0)
            {
                // All workflow names go into one request, and the recordset is written only if one
                // comes back.
                var recordset = confman.GetTaskAssistantWorkflowRecordSet(names);

                if (recordset != null)
                    ipXmlStreamWriter.AddJTXObject("JTXTaskAssistantWorkflowRecordSet", recordset);
            }

            string mxdName = "";
            StepUtilities.GetArgument(ref argv, m_expectedArgs[Args.MXD], true, out mxdName);

            if (!string.IsNullOrEmpty(mxdName))
            {
                // Only an alternate map found in the configuration is written; a plain file path
                // produces no entry.
                var map = confman.GetJTXMap(mxdName);
                if (map != null)
                    ipXmlStreamWriter.AddJTXObject("JTXMap", map);
            }

            return null;
        }

        /// <summary>
        /// Reads the two object kinds that Serialize may have written. It returns null.
        /// </summary>
        public object[] Deserialize(IJTXXMLStreamReader ipXmlStreamReader, bool bPersistUpdates, ref object[] argv)
        {
            try
            {
                // Get the TA recordset
                ipXmlStreamReader.GetJTXObject("JTXTaskAssistantWorkflowRecordSet");
            }
            catch
            {
            }


            // Each read has its own try, so an export missing one entry still lets the other be
            // read.
            try
            {
                // Get the map doc
                ipXmlStreamReader.GetJTXObject("JTXMap");
            }
            catch
            {
            }

            return null;
        }

        #endregion
    }
}
