/*
 * Passes FormChangeValue the title, the MR and MW kinds and the decimal error text. On load it
 * registers itself in Define and makes its ShowValue the interval display delegate; on close it
 * clears only the Define reference.
 */
using CommonString;
using System;
using System.Windows.Forms;

namespace UnitedUI
{
    /// <summary>
    /// Reads (MR) and sets (MW) the jig's monitor interval in ms.
    /// </summary>
    class FormChangeMonInterval : FormChangeValue
    {
        public FormChangeMonInterval()
            : base("Monitor Interval (ms)", Packet.Kinds.MonReadMonInterval, Packet.Kinds.MonSetMonInterval, Messages.BadDecimal)
        {
        }
        protected override void OnLoad(EventArgs e)
        {
            Define.FrmChangeMonInterval = this;
            Define.GV.delDisplayMonInterval = ShowValue;
            base.OnLoad(e);
        }
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Define.FrmChangeMonInterval = null;
            base.OnFormClosed(e);
        }
    }
}
