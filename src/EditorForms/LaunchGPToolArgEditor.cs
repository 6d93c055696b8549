using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using ESRI.ArcGIS.JTX.Utilities;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.Catalog;
using Microsoft.Win32;
using System.IO;
using LaunchGPTool;

namespace JTXDesktopSteps.EditorForms
{
    public partial class LaunchGPToolArgEditor : Form
    {
        /// <summary>
        /// Filled only by cmdOK_Click and copied to argsOut. After Cancel it stays empty, so
        /// argsOut is an empty array.
        /// </summary>
        private List<object> m_Arguments = new List<object>();
        private IGPTool m_pCurrentTool = null;

        public LaunchGPToolArgEditor()
        {
            InitializeComponent();
        }

        public DialogResult ShowDialog(object[] argsIn, out object[] argsOut)
        {
            // See if there's a toolbox to load and show
            string strValue;
            String strToolboxPath = "";

            // "toolboxpath" wins over "toolbox". A bare name such as "Analysis" becomes <ArcGIS
            // install>\ArcToolbox\Toolboxes\Analysis.tbx.
            if (StepUtilities.GetArgument(ref argsIn, "toolboxpath", true, out strValue) == true)
            {
                strToolboxPath = strValue;
            }
            else if (StepUtilities.GetArgument(ref argsIn, "toolbox", true, out strValue) == true)
            {
                // The toolbox is residing in the default directory - build the path and fill out
                // the textview for the toolbox path
                RegistryKey esriRegKey = Registry.LocalMachine.OpenSubKey(Constants.SOFTWARE_ARCGIS_KEY);
                string strInstallDir = (string)(esriRegKey.GetValue(Constants.ARCGIS_INSTALLDIR_KEY));
                strInstallDir += "\\ArcToolbox\\Toolboxes";

                strToolboxPath = Path.Combine( strInstallDir, strValue + ".tbx");
            }

            string strTool = "";

            // If there's a tool as well, then load the tool as well - we're a charmer like that
            if (StepUtilities.GetArgument(ref argsIn, "tool", true, out strValue) == true)
            {
                strTool = strValue;
            }

            // A tool is loaded only when a tool name is given. A load error is shown, and the
            // dialog opens with the saved toolbox, tool and parameter values.
            if (String.IsNullOrEmpty(strTool) == false)
            {
                try
                {
                    m_pCurrentTool = LaunchGPTool.GetGPTool(strToolboxPath, strTool);

                    // Load all of the arguments needed for the tool
                    LoadParameters(m_pCurrentTool.ParameterInfo, argsIn);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);

                    // The saved parameter values are listed as they are, so OK keeps them too.
                    string[] argParams, argValues;
                    StepUtilities.GetDoubleArguments(ref argsIn, "param", true, out argParams, out argValues);
                    for (int i = 0; i < argParams.Length; i++)
                        gridParameters.Rows.Add(argParams[i], argValues[i]);
                }

                // The text boxes are filled even when the tool could not be opened, so OK keeps the
                // saved toolbox and tool.
                txtToolbox.Text = strToolboxPath;
                txtTool.Text = strTool;
            }

            // Now load extensions (other than the default)
            ExtensionCodes codes = new ExtensionCodes();

            // Add all of the codes we know
            string[] allLicenses = null;
            if( argsIn != null)
                StepUtilities.GetArguments(ref argsIn, "license", true, out allLicenses);

            chkLicenses.Items.Clear();
            // Saved licences are integer codes stored as strings. A code whose int value is 3
            // matches the argument "3" and is shown checked.
            foreach (ExtensionCode code in codes.Codes.Values)
            {
                bool bFound = false;
                if ( allLicenses != null)
                {
                    for (int i = 0; i < allLicenses.Length; i++)
                        if (((int)(code.Code)).ToString() == allLicenses[i])
                        {
                            bFound = true;
                            break;
                        }
                }

                chkLicenses.Items.Add(code, bFound);
            }

            // "attach" is a flag argument: its presence alone ticks the box.
            chkAttachLog.Checked = StepUtilities.GetArgument(ref argsIn, "attach", true, out strValue);

            // Now show the UI
            this.ShowDialog();

            // ShowDialog returns once cmdOK or cmdCancel hides the form. Only then are the
            // collected arguments copied out.
            argsOut = m_Arguments.ToArray();

            return DialogResult;
        }

        /// <summary>
        /// Picking a tool here rebuilds the grid from the tool's own defaults. Values from the
        /// incoming arguments are not applied.
        /// </summary>
        private void cmdBrowseToolbox_Click(object sender, EventArgs e)
        {
            IGxDialog pGxDialog = new GxDialogClass();
            pGxDialog.ObjectFilter = new GxFilterToolsClass() as IGxObjectFilter;
            pGxDialog.AllowMultiSelect = false;

            IEnumGxObject pEnumGxObject = null;
            if ( pGxDialog.DoModalOpen(0, out pEnumGxObject) == true)
            {
                pEnumGxObject.Reset();
                IGxObject pGxObj = pEnumGxObject.Next();
                if (pGxObj != null)
                {
                    IGxGPTool pGxGPTool = pGxObj as IGxGPTool;
                    txtToolbox.Text = pGxGPTool.Tool.Toolbox.PathName;
                    txtTool.Text = pGxGPTool.Tool.Name;
                    m_pCurrentTool = pGxGPTool.Tool;

                    // Load all of the arguments needed for the tool
                    LoadParameters(m_pCurrentTool.ParameterInfo, null);
                }
            }
        }

        private void txtToolbox_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Rebuilds the grid with one row per tool parameter. Saved "param" values are matched by
        /// Name or DisplayName, and a later match overrides an earlier one. The Tag keeps the
        /// tool's default text so cmdOK can tell which values changed.
        /// </summary>
        private void LoadParameters(IArray pArray, object[] args)
        {
            gridParameters.Rows.Clear();

            // If there are any initial values, we need to set them as well
            string[] argParams = null;
            string[] argValues = null;

            if(args != null)
                StepUtilities.GetDoubleArguments(ref args, "param", true, out argParams, out argValues);

            for( int i=0; i<pArray.Count; i++)
            {
                int irow = gridParameters.Rows.Add();
                var row = gridParameters.Rows[irow];

                IGPParameter pParam = (IGPParameter)pArray.get_Element(i);
                IGPParameterEdit pEditParam = (IGPParameterEdit)pParam;
                row.Cells[0].Value = pParam.Name;

                string strValue = "";
                if (pParam.Value != null)
                    strValue = pParam.Value.GetAsText();

                if (args != null)
                {
                    for (int j = 0; j < argParams.Length; ++j)
                        if ((argParams[j] == pParam.Name) || (argParams[j] == pParam.DisplayName))
                        {
                            strValue = argValues[j];
                        }
                }

                row.Cells[1].Value = strValue;
                // With no default, the Tag is empty, so any non-empty value the user types is
                // saved.
                row.Cells[1].Tag = "";
                if (pParam.Value != null)
                {
                    row.Cells[1].Tag = pParam.Value.GetAsText();
                }
            }
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            // First see if we're just a system toolbox or if it's a full path toolbox
            RegistryKey esriRegKey = Registry.LocalMachine.OpenSubKey(Constants.SOFTWARE_ARCGIS_KEY);
            string strInstallDir = (string)(esriRegKey.GetValue(Constants.ARCGIS_INSTALLDIR_KEY));
            strInstallDir = Path.Combine( strInstallDir, "ArcToolbox\\Toolboxes" );

            if (!String.IsNullOrEmpty(txtToolbox.Text) && Path.GetFullPath(Path.GetDirectoryName(txtToolbox.Text)).ToUpper() == Path.GetFullPath(strInstallDir).ToUpper())
            {
                // We have a simple toolbox in the system area, so just refer to it by name
                string toolName = Path.GetFileNameWithoutExtension(txtToolbox.Text);
                m_Arguments.Add(StepUtilities.CreateSingleArgument("toolbox", toolName));

            }
            else
            {
                // Any other toolbox is saved with its full path, which ShowDialog checks first
                // when reopening.
                m_Arguments.Add(StepUtilities.CreateSingleArgument("toolboxpath", txtToolbox.Text));
            }
            m_Arguments.Add(StepUtilities.CreateSingleArgument("tool", txtTool.Text));

            if (chkAttachLog.Checked == true)
                m_Arguments.Add(StepUtilities.CreateFlagArgument("attach"));

            // First add any extensions
            for (int i = 0; i < chkLicenses.Items.Count; ++i)
            {
                // Licences are written as their integer code, the same form ShowDialog compares
                // against.
                if (chkLicenses.CheckedIndices.Contains(i))
                {
                    ExtensionCode code = (ExtensionCode)chkLicenses.Items[i];
                    m_Arguments.Add(StepUtilities.CreateSingleArgument("license", ((int)(code.Code)).ToString()));
                }
            }

            for (int i = 0; i < gridParameters.Rows.Count; ++i)
            {
                // Nope, not a real dictionary, it was too hard to make the generics work right
                var oTag = gridParameters.Rows[i].Cells[1].Tag;
                var oValue = gridParameters.Rows[i].Cells[1].Value;

                string strTag = (oTag == null) ? "" : (string)oTag;
                string strValue = (oValue == null) ? "" : (string)oValue;

                // Only values that differ from the tool default are written. A blank cell for a
                // parameter with no default writes nothing.
                if (strTag != strValue)
                {
                    // We need to save the parameter and its value, but only if it's different from the default
                    m_Arguments.Add(StepUtilities.CreateDoubleArgument("param", gridParameters.Rows[i].Cells[0].Value.ToString(), strValue));
                }
            }

            DialogResult = DialogResult.OK;
            // Hiding ends the modal loop started in ShowDialog, which then reads m_Arguments.
            this.Hide();
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            this.Hide();
        }
    }
}
