/*
 * Drives FormMain with raw reply text and checks what the register and monitor grids show. Open
 * logs in with a role before it builds the form, because the form reads the bit masks that the
 * login set. ReceiveText only frames and queues packets. ProcessPackets applies them, so grids
 * change only after that call.
 */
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
            // Rows are found by the SingleRegister in their Tag, not by their position. Single
            // throws if an address is missing or appears twice.
            return frm.m_dgvReg.Rows.Cast<DataGridViewRow>().Single(r => ((SingleRegister)r.Tag).Addr == addr);
        }

        [Fact]
        public void FramesFedInPiecesReachTheRegisterGrid()
        {
            using (FormMain frm = Open(Define.LoginIds.Admin))
            {
                // 0x47 = 71 byte values that count down from 46 to 00, so register 00 should get
                // 46 and register 46 should get 00.
                string sValues = string.Concat(Enumerable.Range(0, 0x47).Select(a => (0x46 - a).ToString("X2")));
                // The frame is split in the middle of its payload. The noise before '@' must be
                // dropped and the first piece kept until the frame is complete.
                frm.ReceiveText("noise@RR47" + sValues.Substring(0, 30));
                // After the frame ends, the stray "zz#", the too-short "@R#" and "junk" are
                // discarded. The unfinished "@RX0" stays pending.
                frm.ReceiveText(sValues.Substring(30) + "#zz#@R#junk@RX0");
                // Only the completed RR frame is queued. The pending fragment is not.
                Assert.Single(Define.RpkQue);
                frm.ProcessPackets();
                Assert.Equal("46", Row(frm, "00").Cells[10].Value);
                Assert.Equal("00", Row(frm, "46").Cells[10].Value);

                // "8A5#" completes the pending "@RX0" into "@RX08A5#", and a new "@RX" is left
                // pending.
                frm.ReceiveText("8A5#@RX");
                frm.ProcessPackets();
                DataGridViewRow row = Row(frm, "08");
                Assert.Equal("A5", row.Cells[10].Value);
                // 0xA5 = 10100101 fills bit columns 2 to 9 with the most significant bit first.
                // Column 10 holds the hex text.
                Assert.Equal(new object[] { true, false, true, false, false, true, false, true },
                    row.Cells.Cast<DataGridViewCell>().Skip(2).Take(8).Select(c => c.Value));
            }
        }

        [Fact]
        public void MaskedBitIsReadOnlyButForAdmin()
        {
            using (FormMain frm = Open(Define.LoginIds.Work))
            {
                // The Work role masks bit 7 of register 01, so its column 2 is read-only while
                // column 3 stays editable.
                Assert.True(Row(frm, "01").Cells[2].ReadOnly);
                Assert.False(Row(frm, "01").Cells[3].ReadOnly);
            }
            using (FormMain frm = Open(Define.LoginIds.Admin))
            {
                DataGridViewRow row = Row(frm, "01");
                Assert.False(row.Cells[2].ReadOnly);
                // When bit 7 is ticked alone, the register value becomes 0x80 and the hex column
                // is refreshed to "80".
                row.Cells[2].Value = true;
                Assert.Equal(0x80, ((SingleRegister)row.Tag).Value);
                Assert.Equal("80", row.Cells[10].Value);
            }
        }

        [Fact]
        public void MonitorAndRelayRepliesReachTheViews()
        {
            using (FormMain frm = Open(Define.LoginIds.Engineer))
            {
                // The payload of a touch frame holds 16 '0'/'1' flags. A detail frame carries
                // channel, sensor count, reference count and percentage.
                frm.ReceiveText("@RT0100000000000001#@RP0103200384FF#@RP1003E803E800#@HR0100000000000001#");
                frm.ProcessPackets();

                Assert.Equal(new[] { false, true, false }, Define.MonData.Touch.Take(3));
                Assert.True(Define.MonData.Touch[15]);
                Assert.Equal("ON", frm.m_dgvMon.Rows[15].Cells[1].Value);
                // Channel 01 maps to row 1, labelled CH2: 0x0320 = 800, 0x0384 = 900 and FF = 255.
                // The ON comes from touch flag 1.
                Assert.Equal(new object[] { "CH2", "ON", (ushort)800, (ushort)900, (byte)255 },
                    frm.m_dgvMon.Rows[1].Cells.Cast<DataGridViewCell>().Select(c => c.Value));
                // The detail frame for channel 0x10 is expected at DM_CH_IDX, in a row labelled
                // DM.
                Assert.Equal((ushort)1000, Define.MonData.SenCount[Define.DM_CH_IDX]);
                Assert.Equal("DM", frm.m_dgvMon.Rows[Define.DM_CH_IDX].Cells[0].Value);
                Assert.Equal((ushort)1000, frm.m_dgvMon.Rows[Define.DM_CH_IDX].Cells[2].Value);

                // The relay status is kept as the same text, both in GV and in the relay text box.
                Assert.Equal("0100000000000001", Define.GV.Relay.Status);
                Assert.Equal("0100000000000001", frm.m_txtRelay.Text);
            }
        }
    }
}
