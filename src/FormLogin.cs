/*
 * A modal dialog that returns OK only after Login accepts the input, and Program opens the main
 * window only then. Cancel or closing the window leaves Define untouched. An empty port keeps the
 * dialog open and shows a message.
 */
using CommonString;
using System;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;

namespace UnitedUI
{
    /// <summary>
    /// Asks for the role and the COM port before the main window opens.
    /// </summary>
    class FormLogin : Form
    {
        #region ===== Member Variable =====
        private ComboBox m_cboRole = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        private ComboBox m_cboPort = new ComboBox { Width = 200 };
        #endregion

        #region ===== Initial =====
        public FormLogin()
        {
            Text = "Login " + Define.Version;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            // The role list holds every LoginIds value except None, in enum order, so None can
            // never be chosen.
            m_cboRole.Items.AddRange(Enum.GetValues(typeof(Define.LoginIds)).Cast<object>()
                .Where(id => (Define.LoginIds)id != Define.LoginIds.None).ToArray());
            // This needs at least one role other than None; with none, setting index 0 throws.
            m_cboRole.SelectedIndex = 0;
            // The port box is editable, so the user can type a port that is not listed. When no
            // port is found, the box starts empty.
            m_cboPort.Items.AddRange(SerialPort.GetPortNames());
            if (m_cboPort.Items.Count > 0) m_cboPort.SelectedIndex = 0;

            Button btnOk = new Button { Text = "OK" };
            // Cancel closes the dialog through its DialogResult and never calls Login.
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            // The dialog result is set only when Login returns no error, so the dialog stays open
            // on an empty port.
            btnOk.Click += (s, e) =>
            {
                string sErr = Login((Define.LoginIds)m_cboRole.SelectedItem, m_cboPort.Text);
                if (sErr != null) MessageBox.Show(this, sErr, Text);
                else DialogResult = DialogResult.OK;
            };
            AcceptButton = btnOk;
            CancelButton = btnCancel;

            TableLayoutPanel tbl = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Padding = new Padding(8) };
            tbl.Controls.Add(new Label { Text = "Role", AutoSize = true });
            tbl.Controls.Add(m_cboRole);
            tbl.Controls.Add(new Label { Text = "COM port", AutoSize = true });
            tbl.Controls.Add(m_cboPort);
            tbl.Controls.Add(btnOk);
            tbl.Controls.Add(btnCancel);
            Controls.Add(tbl);
        }
        #endregion

        #region ===== Method =====
        /// <summary>
        /// Sets the role and the port and rebuilds the register table so its masks follow the
        /// role. Returns the message to show when the port is empty, else null.
        /// </summary>
        public string Login(Define.LoginIds loginId, string comPort)
        {
            if (string.IsNullOrWhiteSpace(comPort)) return Messages.EmptyPort;
            Define.LoginId = loginId;
            // The port name is stored trimmed, because FormMain opens it as it stands.
            Define.ComPort = comPort.Trim();
            // It is built after LoginId is assigned, so anything the controller's constructor
            // reads of the role sees the new one.
            Define.RegControl = new RegisterController();
            return null;
        }
        #endregion
    }
}
