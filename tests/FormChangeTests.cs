/*
 * Checks the forms that change one device setting: each open form shows its reply value, and each
 * form refuses bad input before anything is sent. Define.FrmMain is shared static state that both
 * tests replace and then dispose through using.
 */
using Xunit;

namespace UnitedUI.Tests
{
    public class FormChangeTests
    {
        [Fact]
        public void RepliesShowInTheOpenForms()
        {
            using (Define.FrmMain = new FormMain())
            using (FormChangeMonInterval frmInterval = new FormChangeMonInterval())
            using (FormChangeI2cSpeed frmSpeed = new FormChangeI2cSpeed())
            using (FormChangeI2cAddr frmAddr = new FormChangeI2cAddr())
            {
                frmInterval.Show();
                frmSpeed.Show();
                frmAddr.Show();
                // One chunk carries three replies; 0x01F4 appears as decimal 500 and 0x0190 as
                // 400, while the address 5A stays in hex.
                Define.FrmMain.ReceiveText("@MR01F4#@HD0190#@RC5A#");
                Define.FrmMain.ProcessPackets();
                Assert.Equal(new[] { "500", "400", "5A" },
                    new[] { frmInterval.m_txtValue.Text, frmSpeed.m_txtValue.Text, frmAddr.m_txtValue.Text });

                // Closing the form must clear its Define slot, so a later reply finds no disposed
                // form.
                frmInterval.Close();
                Assert.Null(Define.FrmChangeMonInterval);
            }
        }

        [Fact]
        public void MalformedValueIsRefusedAndNothingSent()
        {
            using (Define.FrmMain = new FormMain())
            using (FormChangeMonInterval frmInterval = new FormChangeMonInterval())
            using (FormChangeI2cAddr frmAddr = new FormChangeI2cAddr())
            {
                // These are refused: an empty value, 70000 (more than 65535), the hex text 1F as
                // an interval, 1FF (three hex digits) and the non-hex G1 as an address.
                foreach (var (frm, sBad) in new (FormChangeValue, string)[] { (frmInterval, ""), (frmInterval, "70000"), (frmInterval, "1F"), (frmAddr, "1FF"), (frmAddr, "G1") })
                {
                    frm.m_txtValue.Text = sBad;
                    // SetValue returns null when the value is accepted and a non-null result when
                    // it is refused.
                    Assert.NotNull(frm.SetValue());
                }
                // A refused value must leave the main log empty, so nothing was sent.
                Assert.Empty(Define.FrmMain.m_lstLog.Items);

                // Lowercase hex is accepted, and the one log entry shows the write.
                frmAddr.m_txtValue.Text = "5a";
                Assert.Null(frmAddr.SetValue());
                Assert.Single(Define.FrmMain.m_lstLog.Items);
            }
        }
    }
}
