/*
 * Checks that Login validates the port and then rewrites the register bit masks for the chosen
 * role. The masks live in the shared Define.RegControl, so each login replaces the masks left by
 * an earlier one.
 */
using System.Linq;
using Xunit;

namespace UnitedUI.Tests
{
    public class LoginTests
    {
        /// <summary>
        /// Single makes a missing or duplicated address fail the test.
        /// </summary>
        private static bool[] Mask(string addr) => Define.RegControl.Registers.Single(r => r.Addr == addr).BitEnabled;

        [Fact]
        public void EmptyPortIsRefused()
        {
            Define.ComPort = "before";
            using (FormLogin frm = new FormLogin())
            {
                // A port that is only whitespace is refused with a non-null result.
                Assert.NotNull(frm.Login(Define.LoginIds.Admin, " "));
            }
            // The port is validated before Define.ComPort is assigned, so a refusal leaves the
            // previous value in place.
            Assert.Equal("before", Define.ComPort);
        }

        [Fact]
        public void MasksFollowTheChosenRole()
        {
            using (FormLogin frm = new FormLogin())
            {
                Assert.Null(frm.Login(Define.LoginIds.Test, "/tmp/ttyJIG"));
                Assert.Equal("/tmp/ttyJIG", Define.ComPort);
                Assert.Equal(new[] { false, true, true, true, true, true, true, true }, Mask("01"));
                Assert.Equal(new[] { false, true, true, true, false, true, true, true }, Mask("3E"));

                // A second login on the same form must enable all bits again, including the ones
                // the Test role masked.
                Assert.Null(frm.Login(Define.LoginIds.Admin, "/tmp/ttyJIG"));
                Assert.All(Define.RegControl.Registers, r => Assert.All(r.BitEnabled, Assert.True));
                // All 49 registers are checked, so none can escape the Admin reset.
                Assert.Equal(49, Define.RegControl.Registers.Count());
            }
        }
    }
}
