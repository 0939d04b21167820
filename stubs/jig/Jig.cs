// Stand-in for the test jig (a device that is not rebuilt here): a console program that reads
// command frames on stdin and answers on stdout as shared/DESIGN.md's wire table says, from state
// of its own. socat gives it a serial port; see stubs/jig/run.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

class Jig
{
    const int REG_CNT = 0x47;
    static byte[] m_reg = new byte[REG_CNT];
    static bool[] m_relay = new bool[16];
    static int m_iInterval = 200, m_iSpeed = 400;
    static bool m_bTouchMon, m_bDetailMon;
    static Stream m_out = Console.OpenStandardOutput();

    static void Main()
    {
        Reset();
        new Thread(Monitor) { IsBackground = true }.Start();
        Stream input = Console.OpenStandardInput();
        StringBuilder sb = new StringBuilder();
        int b;
        while ((b = input.ReadByte()) >= 0)
        {
            if (b == '@') sb.Clear();
            sb.Append((char)b);
            if (b == '#' && sb[0] == '@' && sb.Length >= 4)
                Answer(sb.ToString(1, 2), sb.ToString(3, sb.Length - 4));
        }
    }

    static void Reset()
    {
        for (int i = 0; i < REG_CNT; i++) m_reg[i] = 0;
        m_reg[0x00] = 0x16;  // ID code, read-only
        m_reg[0x01] = 0x50;  // chip I2C address
        foreach (int a in new[] { 2, 3, 4, 5, 6, 7, 0x22, 0x23 }) m_reg[a] = 0x88;  // sensitivity
        m_reg[0x08] = 0x24;
        m_reg[0x20] = 0x32;
        m_reg[0x21] = 0x14;
    }

    static void Send(string head, string payload)
    {
        byte[] frame = Encoding.ASCII.GetBytes("@" + head + payload + "#");
        lock (m_out) { m_out.Write(frame, 0, frame.Length); m_out.Flush(); }
    }

    static string Relays() => string.Concat(m_relay.Select(r => r ? '1' : '0'));

    static bool Write(int addr, byte val)
    {
        if (addr != 0 && addr < REG_CNT) m_reg[addr] = val;
        return addr < REG_CNT && m_reg[addr] == val;
    }

    static void Answer(string head, string data)
    {
        switch (head)
        {
            case "RT": m_bTouchMon = data == "E"; break;
            case "RP": m_bDetailMon = data == "E"; break;
            case "RX":
                int a = Convert.ToInt32(data, 16);
                Send(head, data + (a < REG_CNT ? m_reg[a] : 0).ToString("X2"));
                break;
            case "RY":
                Write(Convert.ToInt32(data.Substring(0, 2), 16), Convert.ToByte(data.Substring(2, 2), 16));
                Send(head, data);
                break;
            case "RR":
                Send(head, REG_CNT.ToString("X2") + string.Concat(m_reg.Select(v => v.ToString("X2"))));
                break;
            case "RW":
                int iWritten = 0, iMatched = 0, iFirstDiff = 0xFF;
                for (int i = 0; i + 4 <= data.Length; i += 4, iWritten++)
                {
                    int addr = Convert.ToInt32(data.Substring(i, 2), 16);
                    if (Write(addr, Convert.ToByte(data.Substring(i + 2, 2), 16))) iMatched++;
                    else if (iFirstDiff == 0xFF) iFirstDiff = addr;
                }
                Send(head, (iMatched == iWritten ? "S" : "F") + iWritten.ToString("X2") + iMatched.ToString("X2") + iFirstDiff.ToString("X2"));
                break;
            case "RI":
            case "RD":
                Reset();
                Send(head, "");
                break;
            case "RA": Send(head, ""); break;
            case "RC": Send(head, m_reg[1].ToString("X2")); break;
            case "RH":
                m_reg[1] = Convert.ToByte(data, 16);
                Send(head, m_reg[1].ToString("X2"));
                break;
            case "MW": m_iInterval = Math.Max(10, Convert.ToInt32(data, 16)); goto case "MR";
            case "MR": Send(head, m_iInterval.ToString("X4")); break;
            case "HP": m_iSpeed = Convert.ToInt32(data, 16); goto case "HD";
            case "HD": Send(head, m_iSpeed.ToString("X4")); break;
            case "HW":
                for (int i = 0; i < m_relay.Length; i++) m_relay[i] = i < data.Length && data[i] == '1';
                goto case "HR";
            case "HR": Send(head, Relays()); break;
            case "HF": Send(head, "V1.00" + "20261201" + "TSM16"); break;
            case "HL": Send(head, "LIB V2.3"); break;
        }
    }

    // Streams RT and RP frames at the monitor interval while they are on. A relay that is on puts
    // a touch load on its channel: touched in RT, sensor count a fifth below reference in RP.
    static void Monitor()
    {
        while (true)
        {
            Thread.Sleep(m_iInterval);
            if (m_bTouchMon) Send("RT", Relays());
            if (!m_bDetailMon) continue;
            for (int ch = 0; ch <= 16; ch++)
            {
                int iRef = 1000 + ch * 10;
                int iPer = ch < 16 && m_relay[ch] ? 20 : 0;
                Send("RP", ch.ToString("X2") + (iRef - iRef * iPer / 100).ToString("X4") + iRef.ToString("X4") + iPer.ToString("X2"));
            }
        }
    }
}
