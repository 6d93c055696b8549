namespace JTXDesktopSteps.EditorForms
{
    partial class LaunchArcMapArgEditor
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LaunchArcMapArgEditor));
            this.chkZoomAOI = new System.Windows.Forms.CheckBox();
            this.txtZoomFactor = new System.Windows.Forms.TextBox();
            this.lblZoomFactor = new System.Windows.Forms.Label();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdOK = new System.Windows.Forms.Button();
            this.grpBehaviorOptions = new System.Windows.Forms.GroupBox();
            this.cboRepoint = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.chkShowAOI = new System.Windows.Forms.CheckBox();
            this.chkStoreTAHistory = new System.Windows.Forms.CheckBox();
            this.cboAlternativeMXD = new System.Windows.Forms.ComboBox();
            this.chkUseExistingArcMap = new System.Windows.Forms.CheckBox();
            this.chkNoAsync = new System.Windows.Forms.CheckBox();
            this.lstTAWorkflows = new System.Windows.Forms.ListBox();
            this.chkClipToAOI = new System.Windows.Forms.CheckBox();
            this.txtRunCommand = new System.Windows.Forms.TextBox();
            this.checkBox_loadTAWorkflow = new System.Windows.Forms.CheckBox();
            this.chkRunCommand = new System.Windows.Forms.CheckBox();
            this.cmdBrowseMXD = new System.Windows.Forms.Button();
            this.cmdBrowseFolder = new System.Windows.Forms.Button();
            this.chkUseAlternativeMXD = new System.Windows.Forms.CheckBox();
            this.txtSharedLocation = new System.Windows.Forms.TextBox();
            this.chkStoreMXDSharedLocation = new System.Windows.Forms.CheckBox();
            this.chkStoreMXD = new System.Windows.Forms.CheckBox();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.mxdFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.grpBehaviorOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // chkZoomAOI
            // 
            resources.ApplyResources(this.chkZoomAOI, "chkZoomAOI");
            this.chkZoomAOI.Name = "chkZoomAOI";
            this.chkZoomAOI.UseVisualStyleBackColor = true;
            this.chkZoomAOI.CheckedChanged += new System.EventHandler(this.chkZoomAOI_CheckedChanged);
            // 
            // txtZoomFactor
            // 
            resources.ApplyResources(this.txtZoomFactor, "txtZoomFactor");
            this.txtZoomFactor.Name = "txtZoomFactor";
            // 
            // lblZoomFactor
            // 
            resources.ApplyResources(this.lblZoomFactor, "lblZoomFactor");
            this.lblZoomFactor.Name = "lblZoomFactor";
            // 
            // cmdCancel
            // 
            resources.ApplyResources(this.cmdCancel, "cmdCancel");
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdOK
            // 
            resources.ApplyResources(this.cmdOK, "cmdOK");
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // grpBehaviorOptions
            // 
            resources.ApplyResources(this.grpBehaviorOptions, "grpBehaviorOptions");
            this.grpBehaviorOptions.Controls.Add(this.cboRepoint);
            this.grpBehaviorOptions.Controls.Add(this.label1);
            this.grpBehaviorOptions.Controls.Add(this.chkShowAOI);
            this.grpBehaviorOptions.Controls.Add(this.chkStoreTAHistory);
            this.grpBehaviorOptions.Controls.Add(this.cboAlternativeMXD);
            this.grpBehaviorOptions.Controls.Add(this.chkUseExistingArcMap);
            this.grpBehaviorOptions.Controls.Add(this.chkNoAsync);
            this.grpBehaviorOptions.Controls.Add(this.lstTAWorkflows);
            this.grpBehaviorOptions.Controls.Add(this.chkClipToAOI);
            this.grpBehaviorOptions.Controls.Add(this.txtRunCommand);
            this.grpBehaviorOptions.Controls.Add(this.checkBox_loadTAWorkflow);
            this.grpBehaviorOptions.Controls.Add(this.chkRunCommand);
            this.grpBehaviorOptions.Controls.Add(this.lblZoomFactor);
            this.grpBehaviorOptions.Controls.Add(this.txtZoomFactor);
            this.grpBehaviorOptions.Controls.Add(this.cmdBrowseMXD);
            this.grpBehaviorOptions.Controls.Add(this.chkZoomAOI);
            this.grpBehaviorOptions.Controls.Add(this.cmdBrowseFolder);
            this.grpBehaviorOptions.Controls.Add(this.chkUseAlternativeMXD);
            this.grpBehaviorOptions.Controls.Add(this.txtSharedLocation);
            this.grpBehaviorOptions.Controls.Add(this.chkStoreMXDSharedLocation);
            this.grpBehaviorOptions.Controls.Add(this.chkStoreMXD);
            this.grpBehaviorOptions.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.grpBehaviorOptions.Name = "grpBehaviorOptions";
            this.grpBehaviorOptions.TabStop = false;
            // 
            // cboRepoint
            // 
            this.cboRepoint.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboRepoint.FormattingEnabled = true;
            resources.ApplyResources(this.cboRepoint, "cboRepoint");
            this.cboRepoint.Name = "cboRepoint";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // chkShowAOI
            // 
            resources.ApplyResources(this.chkShowAOI, "chkShowAOI");
            this.chkShowAOI.Name = "chkShowAOI";
            this.chkShowAOI.UseVisualStyleBackColor = true;
            // 
            // chkStoreTAHistory
            // 
            resources.ApplyResources(this.chkStoreTAHistory, "chkStoreTAHistory");
            this.chkStoreTAHistory.Name = "chkStoreTAHistory";
            this.chkStoreTAHistory.UseVisualStyleBackColor = true;
            this.chkStoreTAHistory.CheckedChanged += new System.EventHandler(this.chkStoreTAHistory_CheckedChanged);
            // 
            // cboAlternativeMXD
            // 
            this.cboAlternativeMXD.FormattingEnabled = true;
            resources.ApplyResources(this.cboAlternativeMXD, "cboAlternativeMXD");
            this.cboAlternativeMXD.Name = "cboAlternativeMXD";
            this.cboAlternativeMXD.Sorted = true;
            this.cboAlternativeMXD.SelectedIndexChanged += new System.EventHandler(this.cboAlternativeMXD_SelectedIndexChanged);
            // 
            // chkUseExistingArcMap
            // 
            resources.ApplyResources(this.chkUseExistingArcMap, "chkUseExistingArcMap");
            this.chkUseExistingArcMap.Name = "chkUseExistingArcMap";
            this.chkUseExistingArcMap.UseVisualStyleBackColor = true;
            this.chkUseExistingArcMap.CheckedChanged += new System.EventHandler(this.chkUseExistingArcMap_CheckedChanged);
            // 
            // chkNoAsync
            // 
            resources.ApplyResources(this.chkNoAsync, "chkNoAsync");
            this.chkNoAsync.Name = "chkNoAsync";
            this.chkNoAsync.UseVisualStyleBackColor = true;
            this.chkNoAsync.CheckedChanged += new System.EventHandler(this.chkNoAsync_CheckedChanged);
            // 
            // lstTAWorkflows
            // 
            resources.ApplyResources(this.lstTAWorkflows, "lstTAWorkflows");
            this.lstTAWorkflows.FormattingEnabled = true;
            this.lstTAWorkflows.Name = "lstTAWorkflows";
            this.lstTAWorkflows.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
            this.lstTAWorkflows.Sorted = true;
            this.lstTAWorkflows.SelectedIndexChanged += new System.EventHandler(this.lstTAWorkflows_SelectedIndexChanged);
            // 
            // chkClipToAOI
            // 
            resources.ApplyResources(this.chkClipToAOI, "chkClipToAOI");
            this.chkClipToAOI.Name = "chkClipToAOI";
            this.chkClipToAOI.UseVisualStyleBackColor = true;
            // 
            // txtRunCommand
            // 
            resources.ApplyResources(this.txtRunCommand, "txtRunCommand");
            this.txtRunCommand.Name = "txtRunCommand";
            this.txtRunCommand.TextChanged += new System.EventHandler(this.txtRunCommand_TextChanged);
            // 
            // checkBox_loadTAWorkflow
            // 
            resources.ApplyResources(this.checkBox_loadTAWorkflow, "checkBox_loadTAWorkflow");
            this.checkBox_loadTAWorkflow.Name = "checkBox_loadTAWorkflow";
            this.checkBox_loadTAWorkflow.UseVisualStyleBackColor = true;
            this.checkBox_loadTAWorkflow.CheckedChanged += new System.EventHandler(this.checkBox_loadTAWorkflow_CheckedChanged);
            // 
            // chkRunCommand
            // 
            resources.ApplyResources(this.chkRunCommand, "chkRunCommand");
            this.chkRunCommand.Name = "chkRunCommand";
            this.chkRunCommand.UseVisualStyleBackColor = true;
            this.chkRunCommand.CheckedChanged += new System.EventHandler(this.chkRunCommand_CheckedChanged);
            // 
            // cmdBrowseMXD
            // 
            resources.ApplyResources(this.cmdBrowseMXD, "cmdBrowseMXD");
            this.cmdBrowseMXD.Name = "cmdBrowseMXD";
            this.cmdBrowseMXD.UseVisualStyleBackColor = true;
            this.cmdBrowseMXD.Click += new System.EventHandler(this.cmdBrowseMXD_Click);
            // 
            // cmdBrowseFolder
            // 
            resources.ApplyResources(this.cmdBrowseFolder, "cmdBrowseFolder");
            this.cmdBrowseFolder.Name = "cmdBrowseFolder";
            this.cmdBrowseFolder.UseVisualStyleBackColor = true;
            this.cmdBrowseFolder.Click += new System.EventHandler(this.cmdBrowseFolder_Click);
            // 
            // chkUseAlternativeMXD
            // 
            resources.ApplyResources(this.chkUseAlternativeMXD, "chkUseAlternativeMXD");
            this.chkUseAlternativeMXD.Name = "chkUseAlternativeMXD";
            this.chkUseAlternativeMXD.UseVisualStyleBackColor = true;
            this.chkUseAlternativeMXD.CheckedChanged += new System.EventHandler(this.chkUseAlternativeMXD_CheckedChanged);
            // 
            // txtSharedLocation
            // 
            resources.ApplyResources(this.txtSharedLocation, "txtSharedLocation");
            this.txtSharedLocation.Name = "txtSharedLocation";
            this.txtSharedLocation.TextChanged += new System.EventHandler(this.txtSharedLocation_TextChanged);
            // 
            // chkStoreMXDSharedLocation
            // 
            resources.ApplyResources(this.chkStoreMXDSharedLocation, "chkStoreMXDSharedLocation");
            this.chkStoreMXDSharedLocation.Name = "chkStoreMXDSharedLocation";
            this.chkStoreMXDSharedLocation.UseVisualStyleBackColor = true;
            this.chkStoreMXDSharedLocation.CheckedChanged += new System.EventHandler(this.chkStoreMXDSharedLocation_CheckedChanged);
            // 
            // chkStoreMXD
            // 
            resources.ApplyResources(this.chkStoreMXD, "chkStoreMXD");
            this.chkStoreMXD.Name = "chkStoreMXD";
            this.chkStoreMXD.UseVisualStyleBackColor = true;
            // 
            // folderBrowserDialog
            // 
            resources.ApplyResources(this.folderBrowserDialog, "folderBrowserDialog");
            // 
            // mxdFileDialog
            // 
            resources.ApplyResources(this.mxdFileDialog, "mxdFileDialog");
            // 
            // LaunchArcMapArgEditor
            // 
            this.AcceptButton = this.cmdOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.Controls.Add(this.grpBehaviorOptions);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.cmdCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LaunchArcMapArgEditor";
            this.grpBehaviorOptions.ResumeLayout(false);
            this.grpBehaviorOptions.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.Label lblZoomFactor;
        private System.Windows.Forms.TextBox txtZoomFactor;
        private System.Windows.Forms.CheckBox chkZoomAOI;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.GroupBox grpBehaviorOptions;
        private System.Windows.Forms.CheckBox chkStoreMXDSharedLocation;
        private System.Windows.Forms.CheckBox chkStoreMXD;
        private System.Windows.Forms.CheckBox chkUseAlternativeMXD;
        private System.Windows.Forms.TextBox txtSharedLocation;
        private System.Windows.Forms.Button cmdBrowseMXD;
        private System.Windows.Forms.Button cmdBrowseFolder;
        private System.Windows.Forms.TextBox txtRunCommand;
        private System.Windows.Forms.CheckBox chkRunCommand;
        private System.Windows.Forms.CheckBox checkBox_loadTAWorkflow;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private System.Windows.Forms.OpenFileDialog mxdFileDialog;
        private System.Windows.Forms.CheckBox chkClipToAOI;
        private System.Windows.Forms.ListBox lstTAWorkflows;
        private System.Windows.Forms.CheckBox chkUseExistingArcMap;
        private System.Windows.Forms.CheckBox chkNoAsync;
        private System.Windows.Forms.ComboBox cboAlternativeMXD;
        private System.Windows.Forms.CheckBox chkStoreTAHistory;
        private System.Windows.Forms.CheckBox chkShowAOI;
        private System.Windows.Forms.ComboBox cboRepoint;
        private System.Windows.Forms.Label label1;
    }
}
