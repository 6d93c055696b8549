using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.JTX.Utilities;
using ESRI.ArcGIS.JTXUI;
using ESRI.ArcGIS.JTXUI.Forms;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Output;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.ArcMapUI;
using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using JTXDesktopSteps.Properties;
using STM = System.Threading.Thread;

namespace JTXDesktopSteps
{
    /// <summary>
    /// This COM class id is what the registered step refers to. Changing it means re-registering,
    /// or existing step entries stop resolving.
    /// </summary>
    [Guid("c506cb3d-efe8-4dd2-8178-7113a18155b1")]
    public class EditExtendedProperties : IJTXCustomStep
    {
        #region Member Variables

        //The database
        private IJTXDatabase m_ipDatabase = null;

        /// <summary>
        /// Captured in OnCreate, before the switch to Bin, so that Execute can put it back.
        /// </summary>
        private string m_strOrigWorkingDir = null;
        private bool m_bRestoreWorkingDir = false;

        #endregion Member Variables

        #region COM Registration Function(s)

        /// <summary>
        /// Called when the assembly is registered for COM, so the step shows up as a Job Tracking
        /// custom step.
        /// </summary>
        [ComRegisterFunction()]
        static void Reg(string regKey)
        {
            JTXUtilities.RegisterJTXCustomStep(regKey);
        }

        /// <summary>
        /// Mirrors Reg and drops the step's custom-step registration.
        /// </summary>
        [ComUnregisterFunction()]
        static void Unreg(string regKey)
        {
            JTXUtilities.UnregisterJTXCustomStep(regKey);
        }

        #endregion COM Registration

        #region IJTXCustomStep Members



        /// <summary>
        /// Descriptions for each argument for each type of edit interface for this step
        /// This should have the same count of values as the argv array in InvokeEditor
        /// </summary>
        public string ArgumentDescriptions
        {
            get
            {
                // The step takes no arguments, so one fixed text stands in for all of them.
                return Resources.NoArgDescription;
            }
        }

        /// <summary>
        /// Execute the step
        /// </summary>
        /// <param name="jobID">Job ID of the calling job</param>
        /// <param name="stepID">Step ID of the calling step</param>
        /// <param name="argv">Arguments that define this step</param>
        /// <param name="ipFeedback">A dialog for userfeedback</param>
        /// <returns>0 = Success, != 0 is failure</returns>
        public int Execute(int jobID, int stepID, ref object[] argv, ref IJTXCustomStepFeedback ipFeedback)
        {
            m_ipDatabase.LogMessage(5, 1000, @"ShowExtProps::Execute starting, working directory is: " + Directory.GetCurrentDirectory());

            var jobManager = m_ipDatabase.JobManager;

            IJTXJob job = jobManager.GetJob(jobID);

            // A missing job is not treated as an error. It is only left out of the log, and the
            // dialog is still shown with the null job.
            if (job != null)
            {
                m_ipDatabase.LogMessage(5, 1000, @"ShowExtProps::Execute Retrieved Job " + job.Name + @" using the passed in ID " + jobID);
            }

            IJTXApplication jtxApplicationSink = JTXApplication.GetInstance();
            if (jtxApplicationSink == null)
            {
                m_ipDatabase.LogMessage(5, 1000, @"ShowExtProps::Execute JTXApplication GetInstance returned null");

                // The fallback may also yield null. That null is still passed to Attach, and the
                // outcome is logged either way.
                jtxApplicationSink = JTXArcMapApplication.GetInstance(m_ipDatabase);
                m_ipDatabase.LogMessage(5, 1000, @"ShowExtProps::Execute Fell back on alternative application: " + (jtxApplicationSink == null ? @"<null>" : @"<ArcMapApplicationInstance>"));
            }
            else
            {
                m_ipDatabase.LogMessage(5, 1000, @"ShowExtProps::Execute retrieved JTXApplication instance");
            }

            // The configuration cache is process-wide, so only the first step to run it pays for
            // initialization.
            if (!ConfigurationCache.IsInitialized)
                ConfigurationCache.InitializeCache(m_ipDatabase);

            int returnValue = 0;
            try
            {
                frmShowSubpanel dialog = new frmShowSubpanel(frmShowSubpanel.jtxJobPanelType.jtxJobPanelExtendedProperties);
                dialog.Attach(jtxApplicationSink);

                // Only an OK result gives 1. Cancel, closing the window or any other result leaves 0.
                if (dialog.ShowDialog(job) == DialogResult.OK)
                    returnValue = 1;
            }
            finally
            {
                // Also reached when Attach or ShowDialog throws, so the process does not stay in
                // the Bin folder.
                if (m_bRestoreWorkingDir)
                {
                    //Restore the working directory
                    Directory.SetCurrentDirectory(m_strOrigWorkingDir);
                    Environment.CurrentDirectory = m_strOrigWorkingDir;
                    // Cleared after one restore. Later Execute calls on this instance run in whatever
                    // directory is current and do not restore again unless OnCreate runs again.
                    m_bRestoreWorkingDir = false;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Invoke an edit interface to set the arguments
        /// </summary>
        /// <param name="hWndParent">Parent interface to parent your edit dialog</param>
        /// <param name="argsIn">The arguments used to populate the edit interface</param>
        /// <returns>An array of arguments to the Execute method</returns>
        public object[] InvokeEditor(int hWndParent, object[] argsIn)
        {
            // The step has no configurable arguments, so no editor exists for it.
            throw new NotImplementedException("No edit dialog available for this step type");
        }

        /// <summary>
        /// Job Tracking calls this during startup to set up the database object
        /// </summary>
        /// <param name="ipDatabase">Database connection from JOB Tracking</param>
        public void OnCreate(IJTXDatabase ipDatabase)
        {
            //Save off the database object the first time this step is used
            m_ipDatabase = ipDatabase;

            if (m_ipDatabase != null)
            {
                m_ipDatabase.LogMessage(5, 1000, @"ShowExtProps::OnCreate saved the database");

                //Save the original working directory
                this.m_strOrigWorkingDir = Directory.GetCurrentDirectory();
                m_ipDatabase.LogMessage(5, 1000, @"ShowExtProps::OnCreate Original working directory is: " + m_strOrigWorkingDir);

                //Set the new working directory to the Bin folder of the install directory
                RegistryKey rkJTX = Registry.LocalMachine.OpenSubKey(Constants.LOCALMACHINE_JTX_KEY);
                // With no registry key the directory is left alone and no restore is armed.
                if (rkJTX != null)
                {
                    string installDir = (string)rkJTX.GetValue(Constants.INSTALLDIR_KEY);
                    rkJTX.Close();
                    // Whether a value was found under Constants.INSTALLDIR_KEY is not checked
                    // before it is combined.
                    string strNewWorkingDir = System.IO.Path.Combine(installDir, "Bin");
                    m_ipDatabase.LogMessage(5, 1000, @"ShowExtProps::OnCreate Install dir is: " + installDir + @", New working dir is: " + strNewWorkingDir);

                    // Any failure to switch is swallowed, and the step still runs in the original
                    // directory.
                    try
                    {
                        System.IO.Directory.SetCurrentDirectory(strNewWorkingDir);
                        Environment.CurrentDirectory = strNewWorkingDir;

                        // Set only after both calls succeed, so a failed switch is never followed
                        // by a restore to the saved directory.
                        m_bRestoreWorkingDir = true; // We will want to put it back on exit
                        m_ipDatabase.LogMessage(5, 1000, @"ShowExtProps::OnCreate Successfully set the new working directory");
                    }
                    catch (Exception)
                    {
                        //ignore
                    }
                }
            }
        }

        /// <summary>
        /// Validates the arguments for this step
        /// </summary>
        /// <param name="argv">The arguments for this step</param>
        /// <returns>True if the arguments are valid, otherwise False.</returns>
        public bool ValidateArguments(ref object[] argv)
        {
            // Every argument array is accepted, including null or empty, since the step reads
            // none.
            return true;
        }

        #endregion IJTXCustomStep Members
    }
}
