/*
 * Edits the argument list of the LaunchArcMap step through a modal dialog. The constructor stores
 * the caller's map from LaunchArcMap.Args to argument names, along with the database
 * configuration. ShowDialog(argsIn, out argsOut) reads each expected argument from argsIn into a
 * control, fills the map and Task Assistant workflow lists from the configuration, and shows the
 * form. Pressing OK rebuilds the argument list in m_Arguments from the controls, and ShowDialog
 * returns that list as argsOut together with the dialog result. Several options are stored as
 * negative flags, so a checked box means the matching No flag is left out.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.JTX;
using JTXDesktopSteps.Properties;
using ESRI.ArcGIS.JTX.Utilities;
using String = System.String;

namespace JTXDesktopSteps.EditorForms
{
    /// <summary>
    /// Arguments editor for the LaunchArcMap step.
    ///</summary>
    public partial class LaunchArcMapArgEditor : Form
    {
        /// <summary>
        /// Filled only by cmdOK_Click and copied to argsOut after the modal dialog closes; Cancel
        /// adds nothing, so a cancelled first showing returns an empty array.
        /// </summary>
        private readonly List<Object> m_Arguments = new List<Object>();
        /// <summary>
        /// Maps each LaunchArcMap.Args value to the argument name handed to StepUtilities for both
        /// reading and writing; every key used below must be present, or the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<LaunchArcMap.Args, String> m_expectedArgs = null;
        /// <summary>
        /// Source of the map set and the Task Assistant workflow records; ShowDialog casts it
        /// further to IJTXConfiguration3 to reach the map set.
        /// </summary>
        private readonly IJTXConfiguration2 m_configuration = null;

        public LaunchArcMapArgEditor(IJTXDatabase database, Dictionary<LaunchArcMap.Args, String> expectedArgs)
        {
            InitializeComponent();

            m_expectedArgs = expectedArgs;
            m_configuration = database.ConfigurationManager as IJTXConfiguration2;            
        }

        /// <summary>
        /// The zoom factor only applies when zooming to the AOI, so its label and text box follow
        /// this checkbox.
        /// </summary>
        private void chkZoomAOI_CheckedChanged(object sender, EventArgs e)
        {
            lblZoomFactor.Enabled = chkZoomAOI.Checked;
            txtZoomFactor.Enabled = chkZoomAOI.Checked;            
        }

        public DialogResult ShowDialog(Object[] argsIn, out Object[] argsOut)
        {
            String f_StrValue;

            // Inverted flag: the box is checked unless NoZoomAOI is present, and a change of
            // Checked fires chkZoomAOI_CheckedChanged, which enables or disables the zoom factor
            // controls.
            chkZoomAOI.Checked = !StepUtilities.GetArgument(ref argsIn, m_expectedArgs[LaunchArcMap.Args.NoZoomAOI], true, out f_StrValue);

            // Defaults to 1; a stored AOIFactor replaces it only when it parses as a Double, so
            // 2.5 shows as 2.5 while a non-numeric value leaves 1.
            txtZoomFactor.Text = "1";
            Double f_Factor;
            if (StepUtilities.GetArgument(ref argsIn, m_expectedArgs[LaunchArcMap.Args.AOIFactor], true, out f_StrValue))
            {
                if (Double.TryParse(f_StrValue, out f_Factor))
                    txtZoomFactor.Text = f_Factor.ToString();
            }

            cboRepoint.Items.AddRange(new object[] {
                                         Properties.Resources.RepointOptionsFullRepoint,
                                         Properties.Resources.RepointOptionsFast,
                                         Properties.Resources.RepointOptionsNoRepoint});


            // NoRepoint takes precedence over ChangeVersionOnly; with neither present the full
            // repoint option is selected, so the combo always has a selection when cmdOK_Click
            // reads it.
            if (StepUtilities.GetArgument(ref argsIn, m_expectedArgs[LaunchArcMap.Args.NoRepoint], true, out f_StrValue))
                cboRepoint.SelectedItem = Properties.Resources.RepointOptionsNoRepoint;
            else
            {
                if (StepUtilities.GetArgument(ref argsIn, m_expectedArgs[LaunchArcMap.Args.ChangeVersionOnly], true, out f_StrValue))
                    cboRepoint.SelectedItem = Properties.Resources.RepointOptionsFast;
                else
                    cboRepoint.SelectedItem = Properties.Resources.RepointOptionsFullRepoint;
            }

            // Same inverted pattern as zoom: checked means NoSaveMXD, and below NoShowAOI, is
            // absent.
            chkStoreMXD.Checked = !StepUtilities.GetArgument(ref argsIn, m_expectedArgs[LaunchArcMap.Args.NoSaveMXD], true, out f_StrValue);

            chkClipToAOI.Checked = StepUtilities.GetArgument(ref argsIn, m_expectedArgs[LaunchArcMap.Args.ClipToAOI], true, out f_StrValue);

            chkShowAOI.Checked = !StepUtilities.GetArgument(ref argsIn, m_expectedArgs[LaunchArcMap.Args.NoShowAOI], true, out f_StrValue);
           
            // Checking this box fires its handler, which checks chkNoAsync; the next line then
            // applies NoWaitAM, and if it is present chkNoAsync becomes unchecked and its handler
            // clears chkUseExistingArcMap again, so NoWaitAM wins over UseExistingAM.
            chkUseExistingArcMap.Checked = StepUtilities.GetArgument(ref argsIn, m_expectedArgs[LaunchArcMap.Args.UseExistingAM], true, out f_StrValue);

            chkNoAsync.Checked = !StepUtilities.GetArgument(ref argsIn, m_expectedArgs[LaunchArcMap.Args.NoWaitAM], true, out f_StrValue);
            if (chkUseExistingArcMap.Checked && !chkNoAsync.Checked)
                chkNoAsync.Checked = true;



            // A stored MXDFolder both ticks the shared location option and fills in its path.
            if (StepUtilities.GetArgument(ref argsIn, m_expectedArgs[LaunchArcMap.Args.MXDFolder], true, out f_StrValue))
            {
                chkStoreMXDSharedLocation.Checked = true;
                txtSharedLocation.Text = f_StrValue;
            }

            // Map names from the configuration fill the alternative MXD list, skipping null or
            // empty names; the combo itself keeps them sorted.
            IJTXConfiguration3 f_Configuration3 = m_configuration as IJTXConfiguration3;
            IJTXMapSet f_MapSet = f_Configuration3.JTXMaps;
            for (int i = 0; i < f_MapSet.Count; i++)
            {


                if (!String.IsNullOrEmpty(f_MapSet[i].Name))
                {
                    cboAlternativeMXD.Items.Add(f_MapSet[i].Name);
                }


            }
            // The stored MXD value goes into the combo's text, so it shows even when it matches no
            // listed map name, as with a file path chosen through cmdBrowseMXD_Click.
            if (StepUtilities.GetArgument(ref argsIn, m_expectedArgs[LaunchArcMap.Args.MXD], true, out f_StrValue))
            {

                chkUseAlternativeMXD.Checked = true;
                cboAlternativeMXD.Text = f_StrValue;

            }

            // The GUID argument holds the command text shown in txtRunCommand.
            if (StepUtilities.GetArgument(ref argsIn, m_expectedArgs[LaunchArcMap.Args.GUID], true, out f_StrValue))
            {

                chkRunCommand.Checked = true;
                txtRunCommand.Text = f_StrValue;
            }

            //Populate the list of workflows;
            IJTXTaskAssistantWorkflowRecordSet f_TAWCollection = m_configuration.TaskAssistantWorkflowRecords;
            IJTXTaskAssistantWorkflowRecord f_TA;

            // One list entry per workflow alias, read by calling Next until it returns null.
            lstTAWorkflows.Items.Clear();
            while ((f_TA = f_TAWCollection.Next()) != null)
            {
                lstTAWorkflows.Items.Add(f_TA.Alias);
            }

            String[] f_taWorkflows;
            // TAW may occur several times; each stored alias is selected in the multi-select list,
            // and the load option is ticked only when at least one value came back.
            bool f_workflow = StepUtilities.GetArguments(ref argsIn, m_expectedArgs[LaunchArcMap.Args.TAW], true, out f_taWorkflows);

            if (f_workflow)
            {
                for (int i = 0; i < f_taWorkflows.Length; i++)
                {
                    lstTAWorkflows.SelectedItems.Add(f_taWorkflows[i]);
                }

                if (f_taWorkflows.Length > 0)
                    checkBox_loadTAWorkflow.Checked = true;
            }

            // Called directly because CheckedChanged fires only on a change: if the box stays
            // unchecked, this call is what disables the list and the history option.
            checkBox_loadTAWorkflow_CheckedChanged(this, new EventArgs());
            // Store history is restored only while workflows are loaded, matching cmdOK_Click,
            // which writes it only in that case.
            chkStoreTAHistory.Checked = checkBox_loadTAWorkflow.Checked && StepUtilities.GetArgument(ref argsIn,
                                                    m_expectedArgs[LaunchArcMap.Args.StoreTAHistory], true,
                                                    out f_StrValue);

            // Blocks until OK or Cancel sets DialogResult; m_Arguments is read only after that.
            ShowDialog();
            argsOut = m_Arguments.ToArray();
            return DialogResult;

        }

        private void cmdBrowseFolder_Click(object sender, EventArgs e)
        {
            if (folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
            {
                txtSharedLocation.Text = folderBrowserDialog.SelectedPath;
            }
        }


        /// <summary>
        /// Builds the argument list from the controls. Default settings produce no argument:
        /// checked zoom, save and show AOI boxes, a zoom factor of exactly "1", full repoint and
        /// waiting add nothing for their options. For example, zoom checked with factor 2 adds only
        /// AOIFactor with the value "2".
        /// </summary>
        private void cmdOK_Click(object sender, EventArgs e)
        {

            if (!chkZoomAOI.Checked)
                m_Arguments.Add(StepUtilities.CreateFlagArgument(m_expectedArgs[LaunchArcMap.Args.NoZoomAOI]));

            if (chkZoomAOI.Checked && (txtZoomFactor.Text != "1"))
                m_Arguments.Add(StepUtilities.CreateSingleArgument(m_expectedArgs[LaunchArcMap.Args.AOIFactor],
                                                                   txtZoomFactor.Text));


            // ShowDialog always sets SelectedItem, so ToString is not called on null here; the
            // full repoint option adds no argument.
            if (cboRepoint.SelectedItem.ToString() == Properties.Resources.RepointOptionsNoRepoint)
                m_Arguments.Add(StepUtilities.CreateFlagArgument(m_expectedArgs[LaunchArcMap.Args.NoRepoint]));
            else if (cboRepoint.SelectedItem.ToString() == Properties.Resources.RepointOptionsFast)
                m_Arguments.Add(StepUtilities.CreateFlagArgument(m_expectedArgs[LaunchArcMap.Args.ChangeVersionOnly]));


            if (!chkStoreMXD.Checked)
                m_Arguments.Add(StepUtilities.CreateFlagArgument(m_expectedArgs[LaunchArcMap.Args.NoSaveMXD]));

            if (chkClipToAOI.Checked)
                m_Arguments.Add(StepUtilities.CreateFlagArgument(m_expectedArgs[LaunchArcMap.Args.ClipToAOI]));

            if (!chkShowAOI.Checked)
                m_Arguments.Add(StepUtilities.CreateFlagArgument(m_expectedArgs[LaunchArcMap.Args.NoShowAOI]));

            
            if (chkStoreMXDSharedLocation.Checked)
                m_Arguments.Add(StepUtilities.CreateSingleArgument(m_expectedArgs[LaunchArcMap.Args.MXDFolder],
                                                                   txtSharedLocation.Text));

            if( chkUseAlternativeMXD.Checked )
                m_Arguments.Add(StepUtilities.CreateSingleArgument(m_expectedArgs[LaunchArcMap.Args.MXD], cboAlternativeMXD.Text));

            if (chkRunCommand.Checked)
                m_Arguments.Add(StepUtilities.CreateSingleArgument(m_expectedArgs[LaunchArcMap.Args.GUID], txtRunCommand.Text));


            // NoWaitAM is written when chkNoAsync is unchecked, the inverse of how ShowDialog read
            // it.
            if (!chkNoAsync.Checked)
                m_Arguments.Add(StepUtilities.CreateFlagArgument(m_expectedArgs[LaunchArcMap.Args.NoWaitAM]));

            if (chkUseExistingArcMap.Checked)
                m_Arguments.Add(StepUtilities.CreateFlagArgument(m_expectedArgs[LaunchArcMap.Args.UseExistingAM]));

            // One TAW argument per selected alias, taken in list order through SelectedIndices;
            // StoreTAHistory is written only together with these.
            if (checkBox_loadTAWorkflow.Checked)
            {
                for (int i = 0; i < lstTAWorkflows.SelectedIndices.Count; i++)
                {
                    String f_TAWalias = (String) lstTAWorkflows.Items[lstTAWorkflows.SelectedIndices[i]];
                    m_Arguments.Add(StepUtilities.CreateSingleArgument(m_expectedArgs[LaunchArcMap.Args.TAW], f_TAWalias));
                }

                if(chkStoreTAHistory.Checked)
                {
                     m_Arguments.Add(StepUtilities.CreateFlagArgument(
                         m_expectedArgs[LaunchArcMap.Args.StoreTAHistory])); 
                }

            }


            // Setting DialogResult on the modal form ends ShowDialog, which then copies
            // m_Arguments to argsOut.
            DialogResult = DialogResult.OK;
            Hide();
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            // m_Arguments is left unchanged, so nothing from this showing reaches argsOut.
            DialogResult = DialogResult.Cancel;
            Hide();
        }



        /// <summary>
        /// A chosen file path replaces the combo text, the same place where a map name from the
        /// list would go.
        /// </summary>
        private void cmdBrowseMXD_Click(object sender, EventArgs e)
        {
            if (mxdFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                cboAlternativeMXD.Text = mxdFileDialog.FileName;
            }
        }

        /// <summary>
        /// The workflow list and the history option only matter while workflows are loaded, so both
        /// follow this box.
        /// </summary>
        private void checkBox_loadTAWorkflow_CheckedChanged(object sender, EventArgs e)
        {
            lstTAWorkflows.Enabled = this.checkBox_loadTAWorkflow.Checked;
            chkStoreTAHistory.Enabled = this.checkBox_loadTAWorkflow.Checked;
        }

        private void chkStoreMXDSharedLocation_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Using an existing ArcMap requires waiting for it, so chkNoAsync is forced checked and
        /// locked while this box is checked.
        /// </summary>
        private void chkUseExistingArcMap_CheckedChanged(object sender, EventArgs e)
        {
            chkNoAsync.Enabled = !chkUseExistingArcMap.Checked;
            if (chkUseExistingArcMap.Checked)
                chkNoAsync.Checked = true;
        }

        /// <summary>
        /// The reverse rule: without waiting, an existing ArcMap cannot be used, so that box is
        /// cleared and disabled.
        /// </summary>
        private void chkNoAsync_CheckedChanged(object sender, EventArgs e)
        {
            chkUseExistingArcMap.Enabled = chkNoAsync.Checked;
            if (!chkNoAsync.Checked)
                chkUseExistingArcMap.Checked = false;
        }

        private void chkStoreTAHistory_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void cboAlternativeMXD_SelectedIndexChanged(object sender, EventArgs e)
        {
            
        }

        private void lstTAWorkflows_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void txtRunCommand_TextChanged(object sender, EventArgs e)
        {

        }

        private void chkRunCommand_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void chkUseAlternativeMXD_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void txtSharedLocation_TextChanged(object sender, EventArgs e)
        {

        }

    }
}
