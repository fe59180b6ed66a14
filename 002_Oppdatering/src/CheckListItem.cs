/*
 * One step row: a grey header label that carries a state icon, and a wider description label
 * beside it, both 18 pixels tall. Start, Complete and Fail swap the header icon between spinner,
 * checkmark and cross. Complete and Fail also set the Completed or Failed flag and can replace the
 * description.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Oppdatering
{
    internal class CheckListItem : UserControl
    {
        private Label m_header;
        private Label m_text;
        private bool m_failed;
        private bool m_completed;

        /// <summary>
        /// Shared row height, also read by CheckList to space rows and compute its required height.
        /// </summary>
        static int m_height = 18;
        public static int Height
        {
            get { return m_height; }
        }

        public bool Failed
        {
            get { return m_failed; }
        }

        public bool Completed
        {
            get { return m_completed; }
        }

        public string Header
        {
            get { return m_header.Text; }
            set { m_header.Text = value; }
        }

        /// <summary>
        /// Redirected to the right-hand label, so setting Text fills the description rather than
        /// the control's own text.
        /// </summary>
        public override string Text
        {
            get { return m_text.Text; }
            set { m_text.Text = value; }
        }

        public CheckListItem()
        {
            m_completed = false;
            m_failed = false;
            InitializeComponent();
        }

        public void InitializeComponent()
        {
            m_header = new Label();
            m_text = new Label();

            m_header.Location = new Point(0, 0);
            m_header.Size = new Size(210, m_height);
            m_header.BackColor = Color.FromArgb(225, 220, 220);
            m_header.BorderStyle = BorderStyle.FixedSingle;
            m_header.ImageAlign = ContentAlignment.MiddleRight;
            m_header.TextAlign = ContentAlignment.MiddleLeft;

            m_text.Location = new Point(m_header.Right - 1, 0);
            m_text.Size = new Size(321, m_height);
            m_text.BackColor = SystemColors.ControlLightLight;
            m_text.BorderStyle = BorderStyle.FixedSingle;
            m_text.TextAlign = ContentAlignment.MiddleLeft;

            this.Size = new Size(m_text.Right, m_height);
            this.Controls.Add(m_header);
            this.Controls.Add(m_text);
        }

        /// <summary>
        /// From another thread this re-enters itself on the UI thread through Invoke.
        /// </summary>
        public void SetText(string text)
        {
            if (m_text.InvokeRequired)
            {
                m_text.Invoke(new Action<string>(SetText), text);
                return;
            }
            m_text.Text = text;
        }

        public void Start()
        {
            m_header.Image = Properties.Resources.Spinner;
        }

        public void Complete(string text)
        {
            m_header.Image = Properties.Resources.Checkmark;
            m_completed = true;
            // Empty text leaves the previous description in place.
            if (text != String.Empty) SetText(text);
        }

        public void Fail(string text)
        {
            m_header.Image = Properties.Resources.Cross;
            m_failed = true;
            if (text != String.Empty) SetText(text);
        }

    }
}
