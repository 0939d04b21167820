using ADLib;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace UnitedUI.Tests
{
    public class FormMainTests
    {
        private static FormMain Open(Define.LoginIds loginId)
        {
            new FormLogin().Login(loginId, "none");
            return new FormMain();
        }
        private static DataGridViewRow Row(FormMain frm, string addr)
        {
            return frm.m_dgvReg.Rows.Cast<DataGridViewRow>().Single(r => ((SingleRegister)r.Tag).Addr == addr);
        }

        [Fact]
        public void FramesFedInPiecesReachTheRegisterGrid()
        {
            using (FormMain frm = Open(Define.LoginIds.Admin))
            {
                string sValues = string.Concat(Enumerable.Range(0, 0x47).Select(a => (0x46 - a).ToString("X2")));
                frm.ReceiveText("noise@RR47" + sValues.Substring(0, 30));
                frm.ReceiveText(sValues.Substring(30) + "#zz#@R#junk@RX0");
                Assert.Single(Define.RpkQue);
                frm.ProcessPackets();
                Assert.Equal("46", Row(frm, "00").Cells[10].Value);
                Assert.Equal("00", Row(frm, "46").Cells[10].Value);

                frm.ReceiveText("8A5#@RX");
                frm.ProcessPackets();
                DataGridViewRow row = Row(frm, "08");
                Assert.Equal("A5", row.Cells[10].Value);
                Assert.Equal(new object[] { true, false, true, false, false, true, false, true },
                    row.Cells.Cast<DataGridViewCell>().Skip(2).Take(8).Select(c => c.Value));
            }
        }

        [Fact]
        public void MaskedBitIsReadOnlyButForAdmin()
        {
            using (FormMain frm = Open(Define.LoginIds.Work))
            {
                Assert.True(Row(frm, "01").Cells[2].ReadOnly);
                Assert.False(Row(frm, "01").Cells[3].ReadOnly);
            }
            using (FormMain frm = Open(Define.LoginIds.Admin))
            {
                DataGridViewRow row = Row(frm, "01");
                Assert.False(row.Cells[2].ReadOnly);
                row.Cells[2].Value = true;
                Assert.Equal(0x80, ((SingleRegister)row.Tag).Value);
                Assert.Equal("80", row.Cells[10].Value);
            }
        }
    }
}
