/*
 * Passes FormChangeValue the title, the HD and HP kinds and the decimal error text. On load it
 * registers itself in Define and makes its ShowValue the speed display delegate; on close it
 * clears only the Define reference.
 */
using CommonString;
using System;
using System.Windows.Forms;

namespace UnitedUI
{
    /// <summary>
    /// Reads (HD) and sets (HP) the jig's I2C speed in kHz.
    /// </summary>
    class FormChangeI2cSpeed : FormChangeValue
    {
        public FormChangeI2cSpeed()
            : base("Jig I2C Speed (kHz)", Packet.Kinds.HwReadJigI2cSpeed, Packet.Kinds.HwSetJigI2cSpeed, Messages.BadDecimal)
        {
        }
        protected override void OnLoad(EventArgs e)
        {
            Define.FrmChangeI2cSpeed = this;
            Define.GV.delDisplaySpeed = ShowValue;
            base.OnLoad(e);
        }
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Define.FrmChangeI2cSpeed = null;
            base.OnFormClosed(e);
        }
    }
}
