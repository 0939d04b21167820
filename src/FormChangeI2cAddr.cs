/*
 * A FormChangeValue whose Read sends RC and whose Set sends RH, with the value typed and shown as
 * hex instead of decimal. While the form is open, Define.FrmChangeI2cAddr points to it, so
 * FormMain can put RC and RH replies in its box; closing the form clears that reference.
 */
using CommonString;
using System;
using System.Globalization;
using System.Windows.Forms;

namespace UnitedUI
{
    /// <summary>
    /// Reads (RC) and sets (RH) the chip's I2C address, two hex digits. FormMain hands the
    /// replies to ShowI2cAddr.
    /// </summary>
    class FormChangeI2cAddr : FormChangeValue
    {
        public FormChangeI2cAddr()
            : base("Chip I2C Address (hex)", Packet.Kinds.RegReadI2cAddr, Packet.Kinds.RegWriteI2cAddr, Messages.BadHexByte)
        {
        }
        protected override string ToPayload(string text)
        {
            // At most two hex digits and no prefix: "5" is sent as "05", while "0x50" and "050"
            // are refused.
            return text.Length <= 2 && byte.TryParse(text, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out byte addr)
                ? addr.ToString("X2") : null;
        }
        public void ShowI2cAddr(string addr)
        {
            m_txtValue.Text = addr;
        }
        protected override void OnLoad(EventArgs e)
        {
            Define.FrmChangeI2cAddr = this;
            base.OnLoad(e);
        }
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Define.FrmChangeI2cAddr = null;
            base.OnFormClosed(e);
        }
    }
}
