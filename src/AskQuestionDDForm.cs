/*
 * Shows a modal drop-down question for a workflow step. The question string sets the prompt, the
 * title and whether a note box appears, and the response stream fills the combo box with key and
 * number pairs. ShowQuestion parses both before ShowDialog. When the user presses OK, the chosen
 * pair is copied into fields, which ShowQuestion returns together with the note text.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTX.Utilities;

namespace JTXDesktopSteps
{
    [Guid("99FBDC06-12C0-4223-9B34-1D1C517D8059")]
    public partial class AskQuestionDDForm : Form, IJTXQuestionStepDropDownForm
    {
        /// <summary>
        /// Pairs a response's display text with its number; ToString returns the key, so the combo
        /// box lists the text.
        /// </summary>
        private class Option
        {
            private string m_key;
            private int m_value;

            public Option(string key, int value)
            {
                m_key = key;
                m_value = value;
            }

            public string Key
            {
                get { return m_key; }
            }

            public int Value
            {
                get { return m_value; }
            }

            public override string ToString()
            {
                return m_key;
            }
        }


        #region Properties

        public string Question
        {
            set
            {
                ParseQuestion(value);
            }
        }

        public string Responses
        {
            set
            {
                ParseReponses(value);
            }
        }

        public int Response
        {
            get
            {
                return m_response;
            }
        }

        public string ResponseValue
        {
            get
            {
                return m_responseValue;
            }
        }

        #endregion


        public AskQuestionDDForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads the question text that's passed in and sets text in the dialog
        /// </summary>
        /// <param name="strQuestion"></param>
        private void ParseQuestion( string strQuestion )
        {
            // Fields are separated by '|': field 0 is the prompt, field 1 the title, and field 3
            // equal to "note" keeps the note box. Fewer than two fields throws. For example,
            // "Proceed?|Check|x|note" shows the note panel.
            string[] stuff = strQuestion.Split(new char[] { '|' });

            label_question.Text = stuff[0];
            this.Text = stuff[1];

            // Without the note flag the panel is hidden and collapsed to zero height, and the form
            // shrinks by the panel's old height so no gap remains.
            if (!((stuff.Length >= 4) && (stuff[3] == "note")))
            {
                pnlNote.Visible = false;
                int height = pnlNote.Height;
                pnlNote.Height = 0;

                this.Height -= height;
            }
        }

        private void ParseReponses(string strResponses)
        {
            Dictionary<string, int> dictResponses = TextUtilities.ParseQAResponseStream(strResponses);

            cboOptions.Items.Clear();
            foreach (KeyValuePair<string, int> entry in dictResponses)
            {
                cboOptions.Items.Add(new Option( entry.Key, entry.Value));
                // Set on each pass, so the first entry ends up selected; with no entries nothing
                // is selected and OK does nothing.
                cboOptions.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Stay -1 and empty until OK accepts a selection.
        /// </summary>
        private int m_response = -1;
        private string m_responseValue = "";

        private void cmdOK_Click(object sender, EventArgs e)
        {
            // With nothing chosen the dialog stays open.
            if (cboOptions.SelectedItem == null)
                return;

            Option option = (Option)cboOptions.SelectedItem;

            m_response = option.Value;
            m_responseValue = option.Key;

            

            DialogResult = DialogResult.OK;
            this.Close();
        }

        #region IJTXQuestionStepDropDownForm Members

        public string ShowQuestion(string stQuestion, string stResponses, out int pResponse, out string pNote)
        {
            ParseQuestion(stQuestion);
            ParseReponses(stResponses);

            ShowDialog();

            pResponse = this.Response;
            pNote = txtNote.Text;

            return this.ResponseValue;
        }

        #endregion
    }
}
