using System;
using System.Globalization;
using System.Windows.Forms;

namespace UnitedUI
{
    /// <summary>
    /// What the three setting forms share: a value box, Read and Set. The value is typed and
    /// shown in decimal and sent as 4 hex digits, unless a form reads it otherwise.
    /// </summary>
    abstract class FormChangeValue : Form
    {
        #region ===== Member Variable =====
        internal TextBox m_txtValue = new TextBox { Width = 120 };
        private Packet.Kinds m_setKind;
        private string m_sBadValueMsg;
        #endregion

        #region ===== Initial =====
        protected FormChangeValue(string title, Packet.Kinds readKind, Packet.Kinds setKind, string badValueMsg)
        {
            Text = title;
            m_setKind = setKind;
            m_sBadValueMsg = badValueMsg;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            Button btnRead = new Button { Text = "Read" };
            Button btnSet = new Button { Text = "Set" };
            btnRead.Click += (s, e) => Define.FrmMain.SendPacket(readKind);
            btnSet.Click += (s, e) =>
            {
                string sErr = SetValue();
                if (sErr != null) MessageBox.Show(this, sErr, Text);
            };
            FlowLayoutPanel pnl = new FlowLayoutPanel { AutoSize = true, Padding = new Padding(8) };
            pnl.Controls.AddRange(new Control[] { m_txtValue, btnRead, btnSet });
            Controls.Add(pnl);
        }
        #endregion

        #region ===== Method =====
        /// <summary>
        /// Sends the typed value. Returns the message to show when it is empty or malformed, and
        /// then sends nothing.
        /// </summary>
        public string SetValue()
        {
            string sPayload = ToPayload(m_txtValue.Text.Trim());
            if (sPayload == null) return m_sBadValueMsg;
            Define.FrmMain.SendPacket(m_setKind, sPayload);
            return null;
        }
        /// <summary>
        /// The payload for a typed value, or null when the value is malformed.
        /// </summary>
        protected virtual string ToPayload(string text)
        {
            return ushort.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out ushort value) ? value.ToString("X4") : null;
        }
        public void ShowValue(ushort value)
        {
            m_txtValue.Text = value.ToString();
        }
        #endregion
    }
}
