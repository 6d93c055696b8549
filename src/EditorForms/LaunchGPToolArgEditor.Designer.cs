namespace JTXDesktopSteps.EditorForms
{
    partial class LaunchGPToolArgEditor
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LaunchGPToolArgEditor));
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.grpOptions = new System.Windows.Forms.GroupBox();
            this.chkLicenses = new System.Windows.Forms.CheckedListBox();
            this.lblLicenses = new System.Windows.Forms.Label();
            this.chkAttachLog = new System.Windows.Forms.CheckBox();
            this.lblParameters = new System.Windows.Forms.Label();
            this.gridParameters = new System.Windows.Forms.DataGridView();
            this.clmParamName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.clmParamValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lblTool = new System.Windows.Forms.Label();
            this.txtTool = new System.Windows.Forms.TextBox();
            this.lblToolbox = new System.Windows.Forms.Label();
            this.cmdBrowseToolbox = new System.Windows.Forms.Button();
            this.txtToolbox = new System.Windows.Forms.TextBox();
            this.grpOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridParameters)).BeginInit();
            this.SuspendLayout();
            // 
            // cmdOK
            // 
            resources.ApplyResources(this.cmdOK, "cmdOK");
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.cmdCancel, "cmdCancel");
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // grpOptions
            // 
            this.grpOptions.Controls.Add(this.chkLicenses);
            this.grpOptions.Controls.Add(this.lblLicenses);
            this.grpOptions.Controls.Add(this.chkAttachLog);
            this.grpOptions.Controls.Add(this.lblParameters);
            this.grpOptions.Controls.Add(this.gridParameters);
            this.grpOptions.Controls.Add(this.lblTool);
            this.grpOptions.Controls.Add(this.txtTool);
            this.grpOptions.Controls.Add(this.lblToolbox);
            this.grpOptions.Controls.Add(this.cmdBrowseToolbox);
            this.grpOptions.Controls.Add(this.txtToolbox);
            resources.ApplyResources(this.grpOptions, "grpOptions");
            this.grpOptions.Name = "grpOptions";
            this.grpOptions.TabStop = false;
            // 
            // chkLicenses
            // 
            this.chkLicenses.FormattingEnabled = true;
            resources.ApplyResources(this.chkLicenses, "chkLicenses");
            this.chkLicenses.Name = "chkLicenses";
            // 
            // lblLicenses
            // 
            resources.ApplyResources(this.lblLicenses, "lblLicenses");
            this.lblLicenses.Name = "lblLicenses";
            // 
            // chkAttachLog
            // 
            resources.ApplyResources(this.chkAttachLog, "chkAttachLog");
            this.chkAttachLog.Name = "chkAttachLog";
            this.chkAttachLog.UseVisualStyleBackColor = true;
            // 
            // lblParameters
            // 
            resources.ApplyResources(this.lblParameters, "lblParameters");
            this.lblParameters.Name = "lblParameters";
            // 
            // gridParameters
            // 
            this.gridParameters.AllowUserToAddRows = false;
            this.gridParameters.AllowUserToDeleteRows = false;
            this.gridParameters.AllowUserToOrderColumns = true;
            this.gridParameters.AllowUserToResizeRows = false;
            this.gridParameters.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridParameters.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.clmParamName,
            this.clmParamValue});
            resources.ApplyResources(this.gridParameters, "gridParameters");
            this.gridParameters.Name = "gridParameters";
            this.gridParameters.RowHeadersVisible = false;
            // 
            // clmParamName
            // 
            resources.ApplyResources(this.clmParamName, "clmParamName");
            this.clmParamName.Name = "clmParamName";
            this.clmParamName.ReadOnly = true;
            // 
            // clmParamValue
            // 
            resources.ApplyResources(this.clmParamValue, "clmParamValue");
            this.clmParamValue.Name = "clmParamValue";
            // 
            // lblTool
            // 
            resources.ApplyResources(this.lblTool, "lblTool");
            this.lblTool.Name = "lblTool";
            // 
            // txtTool
            // 
            resources.ApplyResources(this.txtTool, "txtTool");
            this.txtTool.Name = "txtTool";
            this.txtTool.ReadOnly = true;
            // 
            // lblToolbox
            // 
            resources.ApplyResources(this.lblToolbox, "lblToolbox");
            this.lblToolbox.Name = "lblToolbox";
            // 
            // cmdBrowseToolbox
            // 
            resources.ApplyResources(this.cmdBrowseToolbox, "cmdBrowseToolbox");
            this.cmdBrowseToolbox.Name = "cmdBrowseToolbox";
            this.cmdBrowseToolbox.UseVisualStyleBackColor = true;
            this.cmdBrowseToolbox.Click += new System.EventHandler(this.cmdBrowseToolbox_Click);
            // 
            // txtToolbox
            // 
            resources.ApplyResources(this.txtToolbox, "txtToolbox");
            this.txtToolbox.Name = "txtToolbox";
            this.txtToolbox.ReadOnly = true;
            this.txtToolbox.TextChanged += new System.EventHandler(this.txtToolbox_TextChanged);
            // 
            // LaunchGPToolArgEditor
            // 
            this.AcceptButton = this.cmdOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.Controls.Add(this.grpOptions);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.cmdCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LaunchGPToolArgEditor";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.grpOptions.ResumeLayout(false);
            this.grpOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridParameters)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.GroupBox grpOptions;
        private System.Windows.Forms.Label lblToolbox;
        private System.Windows.Forms.Button cmdBrowseToolbox;
        private System.Windows.Forms.TextBox txtToolbox;
        private System.Windows.Forms.TextBox txtTool;
        private System.Windows.Forms.Label lblTool;
        private System.Windows.Forms.DataGridView gridParameters;
        private System.Windows.Forms.DataGridViewTextBoxColumn clmParamName;
        private System.Windows.Forms.DataGridViewTextBoxColumn clmParamValue;
        private System.Windows.Forms.CheckBox chkAttachLog;
        private System.Windows.Forms.Label lblParameters;
        private System.Windows.Forms.Label lblLicenses;
        private System.Windows.Forms.CheckedListBox chkLicenses;

    }
}
