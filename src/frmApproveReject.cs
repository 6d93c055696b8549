/*
 * Shows a fixed-size dialog asking the user to approve or reject, and reports the choice through
 * DialogResult: Yes for approve, No for reject, and Cancel otherwise. Callers set the message with
 * Caption and the window text with Title before showing it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JTXDesktopSteps
{
    /// <summary>
    /// Summary description for frmApproveReject.
    /// </summary>
    internal class frmApproveReject : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblCaption;
        private System.Windows.Forms.Button cmdApprove;
        private System.Windows.Forms.Button cmdReject;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public frmApproveReject()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Default result, seen when the form is closed without either button being pressed.
            this.DialogResult = DialogResult.Cancel;

        }

        /// <summary>
        /// Write-only; the value goes straight to the label.
        /// </summary>
        public string Caption
        {
            set
            {
                this.lblCaption.Text = value;
            }
        }

        public string Title
        {
            set
            {
                this.Text = value;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmApproveReject));
            this.lblCaption = new System.Windows.Forms.Label();
            this.cmdApprove = new System.Windows.Forms.Button();
            this.cmdReject = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblCaption
            // 
            this.lblCaption.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.lblCaption, "lblCaption");
            this.lblCaption.Name = "lblCaption";
            // 
            // cmdApprove
            // 
            resources.ApplyResources(this.cmdApprove, "cmdApprove");
            this.cmdApprove.Name = "cmdApprove";
            this.cmdApprove.UseVisualStyleBackColor = true;
            this.cmdApprove.Click += new System.EventHandler(this.cmdApprove_Click);
            // 
            // cmdReject
            // 
            resources.ApplyResources(this.cmdReject, "cmdReject");
            this.cmdReject.Name = "cmdReject";
            this.cmdReject.UseVisualStyleBackColor = true;
            this.cmdReject.Click += new System.EventHandler(this.cmdReject_Click);
            // 
            // frmApproveReject
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cmdReject);
            this.Controls.Add(this.cmdApprove);
            this.Controls.Add(this.lblCaption);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmApproveReject";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

        }
        #endregion

        private void cmdApprove_Click(object sender, System.EventArgs e)
        {
            // Setting DialogResult ends a modal showing; Hide leaves the form undisposed, so the
            // caller can still read the result.
            this.DialogResult = DialogResult.Yes;
            Hide();
        }

        private void cmdReject_Click(object sender, System.EventArgs e)
        {
            // Reject maps to No, kept apart from the Cancel default so callers can tell an
            // explicit rejection from a dismissed dialog.
            this.DialogResult = DialogResult.No;
            Hide();
        }
    }
}
