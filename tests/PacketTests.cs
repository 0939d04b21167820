/*
 * Tests Packet in both directions: it builds outgoing "@head payload#" strings and parses received
 * frames into typed fields. Test parallelism is turned off because the tests share static Define
 * state, and parsing some frames writes straight into Define.RegControl. A frame whose head is
 * known but whose payload does not fit still yields IsPacket false.
 */
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UnitedUI.Tests
{
    public class PacketTests
    {
        [Fact]
        public void SendStringsCarryHeadAndPayload()
        {
            // The head and payload are placed between '@' and '#'. An empty payload gives a frame
            // that holds only the head.
            Assert.Equal("@RY06FF#", Packet.GetSendPacketString(Packet.Kinds.RegSingleWrite, "06FF"));
            Assert.Equal("@RR#", Packet.GetSendPacketString(Packet.Kinds.RegRead, ""));
            Assert.Equal("@HF#", Packet.GetSendPacketString(Packet.Kinds.HwReadJigFwVer));
            // The bool overload appends E for true and D for false.
            Assert.Equal("@RTE#", Packet.GetSendPacketString(Packet.Kinds.RegMonTouch, true));
            Assert.Equal("@RPD#", Packet.GetSendPacketString(Packet.Kinds.RegMonDetails, false));
        }

        [Fact]
        public void DetailAndVersionFramesParse()
        {
            Packet pk = new Packet("@RP0A01F401F032#");
            Assert.True(pk.IsPacket);
            Assert.Equal(Packet.Kinds.RegMonDetails, pk.Kind);
            // 0A = 10, 0x01F4 = 500, 0x01F0 = 496 and 0x32 = 50, so the fields are one byte, two
            // words and one byte.
            Assert.Equal(new object[] { (byte)10, (ushort)500, (ushort)496, (byte)50 },
                new object[] { pk.Channel, pk.SenCount, pk.RefCount, pk.TouchPer });

            pk = new Packet("@HFV1.5020261201TSM16#");
            // The version fields are cut by width: five characters, then eight, then the rest.
            Assert.Equal(new[] { "V1.50", "20261201", "TSM16" }, new[] { pk.FWVersion, pk.FWMakeDate, pk.FWTargetIC });
        }

        [Fact]
        public void RegisterReadCountDecidesSuccess()
        {
            Packet pk = new Packet("@RR03AABBCC#");
            Assert.Equal(("S", 3, "AABBCC"), (pk.Succ, pk.RCount, pk.RegData));
            // A count of FF or 00 still gives a packet, but with Succ "F" and RCount -1.
            foreach (string bad in new[] { "@RRFF#", "@RR00#" })
            {
                pk = new Packet(bad);
                Assert.True(pk.IsPacket);
                Assert.Equal(("F", -1), (pk.Succ, pk.RCount));
            }
        }

        [Fact]
        public void WriteReplyGivesSuccessAndVerifyFields()
        {
            // The first character is the success flag, and what follows is split into
            // two-character verify fields.
            Packet pk = new Packet("@RWF313006#");
            Assert.Equal("F", pk.Succ);
            Assert.Equal(new[] { "31", "30", "06" }, pk.VerifyResult);
        }

        [Fact]
        public void SingleReadLandsInRegisterTable()
        {
            // A fresh controller keeps earlier tests' register values from affecting the check,
            // since parsing RX stores the value.
            Define.RegControl = new RegisterController();
            Packet pk = new Packet("@RX08A5#");
            Assert.True(pk.IsPacket);
            Assert.Equal(0xA5, Define.RegControl.Registers.Single(r => r.Addr == "08").Value);
        }

        [Fact]
        public void UnknownHeadAndMalformedPayloadAreNoPackets()
        {
            Assert.False(new Packet("@ZZ12#").IsPacket);
            Assert.False(new Packet("@RP0AXX#").IsPacket);
            // An unknown head, a non-hex payload and an empty RW payload are all rejected.
            Assert.False(new Packet("@RW#").IsPacket);
        }
    }
}
