using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTX.Utilities;
using ESRI.ArcGIS.JTXUI;
using ESRI.ArcGIS.JTXUI.Forms;
using ESRI.ArcGIS.Geometry;
using Microsoft.Win32;
using System.IO;
using System.Windows.Forms;

namespace JTXDesktopSteps
{
	/// <summary>
	/// Implements a JTX custom step that prompts the user to define an AOI for a job
	/// </summary>
	[Guid("E2ADED98-5B2B-4e89-8DBB-6CD962957D29")]
	public class DefineAOI : ESRI.ArcGIS.JTX.IJTXCustomStep
	{
		/// <summary>
		/// Set only in OnCreate. Execute uses it without a null check, so OnCreate must run first.
		/// </summary>
		IJTXDatabase m_pDatabase;

		#region "Members for Resetting Current Working Directory"
		/// <summary>
		/// Captured in OnCreate before the switch to the install Bin directory. The flag is true
		/// only when that switch succeeded, and Execute clears it after restoring, so the directory
		/// is put back at most once.
		/// </summary>
		private string m_strOrigWorkingDir = null;
		private bool m_bRestoreWorkingDir = false;
		#endregion

		/// <summary>
		/// Registers this step in the registry of the custom steps for the JTX system
		/// </summary>
		/// <param name="regKey">The registry key for JTX steps</param>
		[ComRegisterFunction()]
		private static void Reg(string regKey)
		{
			JTXUtilities.RegisterJTXCustomStep(regKey);
		}

		/// <summary>
		/// Uuregisters this step from the JTX system
		/// </summary>
		/// <param name="regKey">The registry key for JTX steps</param>
		[ComUnregisterFunction()]
		private static void Unreg(string regKey)
		{
			JTXUtilities.UnregisterJTXCustomStep(regKey);
		}

		#region IJTXCustomStep members
		/// <summary>
		/// Describes the arguments (i.e. none) to be used when executing the custom step
		/// </summary>
		public string ArgumentDescriptions
		{
			get
			{
				return Properties.Resources.StepTakesNoArgs;
			}
		}

		/// <summary>
		/// Executes the custom step
		/// </summary>
		/// <param name="jobID">The job ID for this instantiation of the step</param>
		/// <param name="stepID">The step ID for this instantiation of the step</param>
		/// <param name="argv">A list of arguments for the step</param>
		/// <param name="ipFeedback">A reporting interface to the JTX system</param>
		/// <returns>Zero if the step failed, one if it succeeded</returns>
		public int Execute(int jobID, int stepID, ref object [] argv, ref IJTXCustomStepFeedback ipFeedback)
		{
            m_pDatabase.LogMessage(5, 1000, "DefineAOI::Execute starting, working directory is: " + System.IO.Directory.GetCurrentDirectory());

			// Step 1: Get the job
			IJTXJobManager ipJobManager	= m_pDatabase.JobManager;
			IJTXJob ipJob	=	ipJobManager.GetJob(jobID);

			if (ipJob != null)
                m_pDatabase.LogMessage(5, 1000, "DefineAOI::Execute Retrieved Job " + ipJob.Name + " using the passed in ID " + jobID);

            // If JTXApplication has no instance, the ArcMap application is tried. The result may
            // still be null and is passed to the form as it is.
            IJTXApplication pApplication = JTXApplication.GetInstance();
            if (pApplication == null)
            {
                m_pDatabase.LogMessage(5, 1000, "DefineAOI::Execute JTXApplication GetInstance returned null");
                pApplication = JTXArcMapApplication.GetInstance(m_pDatabase);
                m_pDatabase.LogMessage(5, 1000, "DefineAOI::Execute Fell back on alternative application: " + (pApplication == null ? "<null>" : "<ArcMapApplicationInstance>"));
            }
            else
            {
                m_pDatabase.LogMessage(5, 1000, "DefineAOI::Execute retrieved JTXApplication instance");
            }


            // Initialised only when not already set up, so later step runs reuse the existing
            // cache.
            if (!ConfigurationCache.IsInitialized)
                ConfigurationCache.InitializeCache(m_pDatabase);

            frmDefineAOI form = new frmDefineAOI(pApplication, ipJob);
            form.DefineMode = ESRI.ArcGIS.JTXUI.Forms.CtrlAOIDefine.AOIDefineMode.ADM_Interactive;
            if (form.ShowDialog() == DialogResult.OK)
            {
                List<IPolygon> pList = form.AOIList;

                // Only a single polygon is stored. Zero or several AOIs fall through to the
                // failure path and return 0 without changing the job.
                if (pList.Count == 1)
                {
                    ipJob.AOIExtent = pList[0];
                    ipJob.Store();
                    form.Dispose();

                    // The restore also happens on the failure path below, so the process does not
                    // stay in the Bin directory whether or not an AOI was saved.
                    if (m_bRestoreWorkingDir)
                    {
                        System.IO.Directory.SetCurrentDirectory(m_strOrigWorkingDir);
                        System.Environment.CurrentDirectory = m_strOrigWorkingDir;
                        m_bRestoreWorkingDir = false;
                    }

                    return 1;
                }

            }

            if (m_bRestoreWorkingDir)
            {
                System.IO.Directory.SetCurrentDirectory( m_strOrigWorkingDir );
                System.Environment.CurrentDirectory = m_strOrigWorkingDir;
                m_bRestoreWorkingDir = false;
            }

            form.Dispose();
            return 0;
		}
		
		/// <summary>
		/// This method is not applicable for this step (see interface docs for details)
		/// </summary>
		/// <param name="hWndParent"></param>
		/// <param name="argsIn"></param>
		/// <returns></returns>
		public object [] InvokeEditor(int hWndParent, object [] argsIn)
		{
			// This step has no editor, so any caller that invokes it gets this exception.
			throw new System.NotImplementedException("No edit dialog available for this step type");
		}

		/// <summary>
		/// Called when the step has been instantiated
		/// </summary>
		/// <param name="ipDatabase">The database connection</param>
		public void OnCreate(IJTXDatabase ipDatabase)
		{
			m_pDatabase = ipDatabase;

			if (m_pDatabase != null)
			{
				m_pDatabase.LogMessage(5, 1000, "DefineAOI::OnCreate saved the database");

				// Saved before any change so that Execute can return the process to it.
				m_strOrigWorkingDir = System.IO.Directory.GetCurrentDirectory();

                m_pDatabase.LogMessage(5, 1000, "DefineAOI::OnCreate Original working directory is: " + m_strOrigWorkingDir);

				// If the JTX key is missing, the working directory is left as it is and no restore
				// is scheduled.
				RegistryKey jtxRegKey = Registry.LocalMachine.OpenSubKey(Constants.LOCALMACHINE_JTX_KEY);
				if (jtxRegKey != null)
				{
					string jtxInstallDir = (string)(jtxRegKey.GetValue(Constants.INSTALLDIR_KEY));
					jtxRegKey.Close();

					// This will be one level above the right directory, that's why we have the "Bin"
					string neededDir = Path.Combine(jtxInstallDir, "Bin");

                    m_pDatabase.LogMessage(5, 1000, "DefineAOI::OnCreate Install dir is: " + jtxInstallDir + ", New working dir is: " + neededDir);

					try
					{
						// The working directory is process-wide, so this affects the whole host
						// until Execute restores it. If this throws, the flag stays false and
						// nothing is restored later.
						System.IO.Directory.SetCurrentDirectory( neededDir );
						System.Environment.CurrentDirectory = neededDir;
						m_bRestoreWorkingDir = true;

                        m_pDatabase.LogMessage(5, 1000, "DefineAOI::OnCreate Successfully set the new working directory");
					}
					catch( System.Exception)
					{
						// Here we will just use the current working directory
					}
				}
			}
		}

		/// <summary>
		/// Validates the arguments - no args in our case, so all are valid
		/// </summary>
		/// <param name="argv">The list of arguments for the step</param>
		/// <returns>Always returns with this step</returns>
		public bool ValidateArguments(ref object[] argv)
		{
			// The step takes no arguments, so every argv is accepted.
			return true;
		}
		#endregion
	}
}
