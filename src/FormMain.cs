/*
 * On load it opens the chosen COM port at 115200 8N1 and starts a background thread that polls for
 * bytes and passes them to ReceiveText, which cuts them into frames and queues the parsed Packets.
 * A 50 ms WinForms timer drains that queue on the form's thread in ProcessPackets. There
 * ShowPacket updates the register grid, the monitor grid, the relay box or the open I2C address
 * form, and returns a log line. Every command, from the buttons and from the setting forms, goes
 * out through SendPacket. Each register row carries its SingleRegister in Tag.
 */
using ADLib;
using CommonString;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace UnitedUI
{
    /// <summary>
    /// The main window. It owns the serial link, shows the register table, the monitors and a
    /// log, and sends the commands of every form.
    /// </summary>
    class FormMain : Form
    {
        #region ===== Member Variable =====
        /// <summary>
        /// Columns 0 and 1 are Addr and Name, 2..9 hold bits 7 down to 0, and 10 holds the hex
        /// value. The constructor adds them in exactly this order, so changing one means changing
        /// the other.
        /// </summary>
        private const int BIT_COL = 2;
        private const int VALUE_COL = 10;
        /// <summary>
        /// The log box keeps the newest lines only: the monitor streams add many a second, and a
        /// longer list slows every addition.
        /// </summary>
        private const int LOG_MAX_LINES = 500;

        /// <summary>
        /// Null until OnLoad, and it stays null if creating the port throws; SendPacket checks for
        /// that.
        /// </summary>
        private SerialPort m_port;
        /// <summary>
        /// Holds received text from its last '@' that no '#' has closed yet; only ReceiveText reads
        /// or writes it.
        /// </summary>
        private string m_sRecvBuf = "";
        /// <summary>
        /// True while RefreshRegisters writes the bit cells, so RegCellValueChanged does not take
        /// those writes for user edits.
        /// </summary>
        private bool m_bRefreshing;
        /// <summary>
        /// A WinForms timer ticks on the form's thread, so a queued packet waits at most about one
        /// interval before it is shown.
        /// </summary>
        private System.Windows.Forms.Timer m_tmrPacket = new System.Windows.Forms.Timer { Interval = 50 };
        private FlowLayoutPanel m_pnlButtons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
        /// <summary>
        /// Full-row selection without multi-select makes CurrentRow the single register that Read
        /// and Write act on.
        /// </summary>
        internal DataGridView m_dgvReg = new DataGridView
        {
            Dock = DockStyle.Fill, AllowUserToAddRows = false, RowHeadersVisible = false, MultiSelect = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect
        };
        internal DataGridView m_dgvMon = new DataGridView
        {
            Dock = DockStyle.Right, Width = 380, AllowUserToAddRows = false, RowHeadersVisible = false, ReadOnly = true,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
        };
        /// <summary>
        /// This box shows the HR reply and is also the payload that Relay Set sends.
        /// </summary>
        internal TextBox m_txtRelay = new TextBox { Width = 140 };
        internal ListBox m_lstLog = new ListBox { Dock = DockStyle.Bottom, Height = 160, HorizontalScrollbar = true };
        #endregion

        #region ===== Initial =====
        public FormMain()
        {
            Text = $"UnitedUI {Define.Version} - {Define.LoginId}";
            Size = new Size(1300, 850);

            m_dgvReg.Columns.Add("Addr", "Addr");
            m_dgvReg.Columns.Add("Name", "Name");
            // Headers run from 7 down to 0, so cell BIT_COL + i is bit 7 - i. That matches
            // BitNames and BitEnabled, whose index 0 is bit 7.
            for (int i = 7; i >= 0; i--)
            {
                m_dgvReg.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = i.ToString(), Width = 32 });
            }
            m_dgvReg.Columns.Add("Value", "Value");
            m_dgvReg.Columns[0].ReadOnly = m_dgvReg.Columns[1].ReadOnly = m_dgvReg.Columns[VALUE_COL].ReadOnly = true;
            foreach (SingleRegister reg in Define.RegControl.Registers)
            {
                DataGridViewRow row = m_dgvReg.Rows[m_dgvReg.Rows.Add(reg.Addr, reg.Name)];
                row.Tag = reg;
                for (int i = 0; i < 8; i++)
                {
                    // A bit the role may not change gets a read-only cell. BitEnabled and BitNames
                    // each need 8 entries here.
                    row.Cells[BIT_COL + i].ReadOnly = !reg.BitEnabled[i];
                    row.Cells[BIT_COL + i].ToolTipText = reg.BitNames[i];
                }
            }
            // This runs before CellValueChanged is hooked, so the first fill raises no write-back.
            RefreshRegisters();
            // A checkbox cell commits its value only when it leaves edit mode. Committing on click
            // makes CellValueChanged fire at once.
            m_dgvReg.CellContentClick += (s, e) => m_dgvReg.CommitEdit(DataGridViewDataErrorContexts.Commit);
            m_dgvReg.CellValueChanged += RegCellValueChanged;

            m_dgvMon.Columns.Add("Ch", "Ch");
            foreach (string sCol in new[] { "Touch", "Sensor", "Reference", "Percent" }) m_dgvMon.Columns.Add(sCol, sCol);
            for (int i = 0; i < Define.MAX_CH_CNT; i++)
            {
                // The row index is the slot index of MonitorData: slot 0 is CH1, and slot
                // DM_CH_IDX is labelled DM.
                m_dgvMon.Rows.Add(i == Define.DM_CH_IDX ? "DM" : $"CH{i + 1}");
                ShowMonitorRow(i);
            }

            AddButton("Read All", (s, e) => SendPacket(Packet.Kinds.RegRead, ""));
            // The payload joins address and value per register in table order; for example, 02=88
            // and 03=0F give "0288030F". It sends the values held in the table, including bits
            // edited in the grid.
            AddButton("Write All", (s, e) => SendPacket(Packet.Kinds.RegWrite,
                string.Concat(Define.RegControl.Registers.Select(r => r.Addr + r.Value.ToString("X2")))));
            AddButton("Read", (s, e) => SendPacket(Packet.Kinds.RegSingleRead, SelectedReg().Addr));
            // Write sends the selected address followed by its current value as two hex digits.
            AddButton("Write", (s, e) => SendPacket(Packet.Kinds.RegSingleWrite, SelectedReg().Addr + SelectedReg().Value.ToString("X2")));
            AddMonitorSwitch("Touch Monitor", Packet.Kinds.RegMonTouch);
            AddMonitorSwitch("Detail Monitor", Packet.Kinds.RegMonDetails);
            AddButton("Base Info", (s, e) => SendPacket(Packet.Kinds.RegReadBaseInfo));
            AddButton("SW Reset", (s, e) => SendPacket(Packet.Kinds.RegSwReset));
            AddButton("HW Reset", (s, e) => SendPacket(Packet.Kinds.RegHwReset));
            AddButton("FW Version", (s, e) => SendPacket(Packet.Kinds.HwReadJigFwVer));
            AddButton("Lib Version", (s, e) => SendPacket(Packet.Kinds.HwReadJigLibVer));
            AddButton("Relay Read", (s, e) => SendPacket(Packet.Kinds.HwReadRelayStatus));
            m_pnlButtons.Controls.Add(m_txtRelay);
            AddButton("Relay Set", (s, e) => SendPacket(Packet.Kinds.HwSetRelay, m_txtRelay.Text));
            // Each click builds a new setting form, which ShowSetting disposes when the dialog
            // closes.
            AddButton("Monitor Interval", (s, e) => ShowSetting(new FormChangeMonInterval()));
            AddButton("I2C Speed", (s, e) => ShowSetting(new FormChangeI2cSpeed()));
            AddButton("I2C Address", (s, e) => ShowSetting(new FormChangeI2cAddr()));

            Controls.Add(m_dgvReg);
            Controls.Add(m_dgvMon);
            Controls.Add(m_lstLog);
            Controls.Add(m_pnlButtons);
            m_tmrPacket.Tick += (s, e) => ProcessPackets();
        }
        private void AddButton(string text, EventHandler click)
        {
            Button btn = new Button { Text = text, AutoSize = true };
            btn.Click += click;
            m_pnlButtons.Controls.Add(btn);
        }
        private void ShowSetting(Form frm)
        {
            // A form shown with ShowDialog is not disposed when it closes, so the using block
            // disposes it.
            using (frm) frm.ShowDialog(this);
        }
        private void AddMonitorSwitch(string text, Packet.Kinds kind)
        {
            CheckBox chk = new CheckBox { Text = text, AutoSize = true, Appearance = Appearance.Button };
            // CheckedChanged fires for both on and off, so the same kind is sent with Checked as
            // its argument.
            chk.CheckedChanged += (s, e) => SendPacket(kind, chk.Checked);
            m_pnlButtons.Controls.Add(chk);
        }
        #endregion

        #region ===== Serial Link =====
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            try
            {
                m_port = new SerialPort(Define.ComPort, 115200, Parity.None, 8, StopBits.One);
                m_port.Open();
                // It is a background thread, so it does not keep the process alive after the
                // window closes.
                new Thread(RecvThread) { IsBackground = true }.Start();
                Log($"{Define.ComPort} open");
            }
            catch (Exception ex)
            {
                // An open failure is only logged. The window still runs, and every later send logs
                // PortNotOpen.
                Log($"{Define.ComPort}: {ex.Message}");
            }
            m_tmrPacket.Start();
        }
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            m_tmrPacket.Stop();
            // Closing the port ends RecvThread: IsOpen turns false, or a read in progress throws.
            m_port?.Close();
            base.OnFormClosed(e);
        }
        private void RecvThread()
        {
            try
            {
                // While nothing is waiting, it polls every 10 ms instead of blocking on a read.
                while (m_port.IsOpen)
                {
                    if (m_port.BytesToRead > 0) ReceiveText(m_port.ReadExisting());
                    else Thread.Sleep(10);
                }
            }
            catch (Exception ex)
            {
                // An exception after the port was closed comes from that close and is not logged.
                if (m_port.IsOpen) Log(ex.Message);
            }
        }
        /// <summary>
        /// The frame/parse step: cuts the text into frames from '@' to '#' (anything else, and a
        /// frame shorter than "@XX#", is dropped), queues them in RecvDataQue, and queues their
        /// Packets in RpkQue. The receive thread calls it; it runs on the calling thread.
        /// </summary>
        public void ReceiveText(string text)
        {
            // Example: a buffer of "@RT0101#@R" yields the frame "@RT0101#" and keeps "@R" for the
            // next call.
            m_sRecvBuf += text;
            int iEnd;
            while ((iEnd = m_sRecvBuf.IndexOf('#')) >= 0)
            {
                // The frame starts at the last '@' before the '#'. When a frame has lost its '#',
                // the next '@' starts a new one and the broken part is dropped.
                int iStart = m_sRecvBuf.LastIndexOf('@', iEnd);
                // A gap of at least 3 means at least two characters between the marks; in "xx@A#"
                // the gap is 2, so nothing is queued.
                if (iStart >= 0 && iEnd - iStart >= 3)
                {
                    lock (Define.RecvDataQue) Define.RecvDataQue.Enqueue(m_sRecvBuf.Substring(iStart, iEnd - iStart + 1));
                }
                m_sRecvBuf = m_sRecvBuf.Substring(iEnd + 1);
            }
            // Text with no '@' is thrown away, because no frame can start in it.
            int iAt = m_sRecvBuf.LastIndexOf('@');
            m_sRecvBuf = iAt < 0 ? "" : m_sRecvBuf.Substring(iAt);

            // The frames queued above are drained right away by this same call.
            while (Dequeue(Define.RecvDataQue, out string sFrame))
            {
                Packet pk = new Packet(sFrame);
                // A frame that Packet cannot parse is logged and goes no further.
                if (pk.IsPacket)
                {
                    lock (Define.RpkQue) Define.RpkQue.Enqueue(pk);
                }
                else Log("Dropped " + sFrame);
            }
        }
        /// <summary>
        /// Writes the packet to the port. Port not open: says so in the log and sends nothing.
        /// </summary>
        public void SendPacket(params object[] args)
        {
            if (m_port == null || !m_port.IsOpen)
            {
                Log(Messages.PortNotOpen);
                return;
            }
            try
            {
                // An exception from the write, such as a timeout, is logged and the packet is
                // lost.
                m_port.Write(Packet.GetSendPacketString(args));
            }
            catch (Exception ex)
            {
                Log(ex.Message);
            }
        }
        private static bool Dequeue<T>(Queue<T> que, out T item)
        {
            // Enqueue and Dequeue lock the same queue object, so the count check and the removal
            // happen as one step.
            lock (que)
            {
                bool bAny = que.Count > 0;
                item = bAny ? que.Dequeue() : default(T);
                return bAny;
            }
        }
        #endregion

        #region ===== Packet Handling =====
        /// <summary>
        /// Drains RpkQue into the views; the timer calls it on the form's thread.
        /// </summary>
        public void ProcessPackets()
        {
            // The lines are collected so that the log box updates once per tick.
            List<string> lstLines = new List<string>();
            while (Dequeue(Define.RpkQue, out Packet pk))
            {
                try
                {
                    lstLines.Add(ShowPacket(pk));
                }
                catch (Exception ex)
                {
                    // A packet whose display throws, for example because its channel is outside
                    // the slot arrays, becomes a log line, and the rest of the queue is still
                    // processed.
                    lstLines.Add($"{pk.Kind}: {ex.Message}");
                }
            }
            if (lstLines.Count > 0) Log(lstLines.ToArray());
        }
        /// <summary>
        /// Updates the views from one packet and returns its log line.
        /// </summary>
        private string ShowPacket(Packet pk)
        {
            switch (pk.Kind)
            {
                case Packet.Kinds.RegRead:
                    // A failed read changes no register.
                    if (pk.Succ != "S") return Messages.ReadAllFailed;
                    foreach (SingleRegister reg in Define.RegControl.Registers)
                    {
                        int iAddr = Convert.ToInt32(reg.Addr, 16);
                        // A register's address is its offset in RegData, two hex characters per
                        // byte. Register "21" (33) takes RegData.Substring(66, 2), and only when
                        // RCount is above 33.
                        if (iAddr < pk.RCount) Define.RegControl.ForceSetVal(reg.Addr, pk.RegData.Substring(2 * iAddr, 2));
                    }
                    RefreshRegisters();
                    return $"RR Succ={pk.Succ} Count={pk.RCount:X2}";
                case Packet.Kinds.RegSingleRead:
                    // Nothing is set here; the grid is only redrawn from the table.
                    RefreshRegisters();
                    return $"RX {Define.RegControl.OneByteAddr}={Define.RegControl.OneByteVal}";
                case Packet.Kinds.RegMonTouch:
                    for (int i = 0; i < Define.TCH_CH_CNT; i++)
                    {
                        // Character i of Touch is '1' when slot i is touched; the first TCH_CH_CNT
                        // characters are read.
                        Define.MonData.Touch[i] = pk.Touch[i] == '1';
                        ShowMonitorRow(i);
                    }
                    return "RT " + pk.Touch;
                case Packet.Kinds.RegMonDetails:
                    // Channel indexes the MonitorData arrays directly, and also the grid row.
                    Define.MonData.SenCount[pk.Channel] = pk.SenCount;
                    Define.MonData.RefCount[pk.Channel] = pk.RefCount;
                    Define.MonData.TouchPer[pk.Channel] = pk.TouchPer;
                    ShowMonitorRow(pk.Channel);
                    return $"RP Slot={pk.Channel} Sensor={pk.SenCount} Reference={pk.RefCount} Percent={pk.TouchPer}";
                case Packet.Kinds.HwReadRelayStatus:
                    // The text comes from the shared RelayStatus, not from pk.
                    m_txtRelay.Text = Define.GV.Relay.Status;
                    return "HR " + Define.GV.Relay.Status;
                case Packet.Kinds.HwReadJigFwVer:
                    return $"HF Version={pk.FWVersion} Date={pk.FWMakeDate} TargetIC={pk.FWTargetIC}";
                case Packet.Kinds.HwReadJigLibVer:
                    return "HL Version=" + pk.JigLibVer;
                case Packet.Kinds.RegReadI2cAddr:
                case Packet.Kinds.RegWriteI2cAddr:
                    // Read and write replies are both passed on, but only while the address form
                    // is open.
                    Define.FrmChangeI2cAddr?.ShowI2cAddr(pk.I2cAddr);
                    return $"{pk.Kind} I2cAddr={pk.I2cAddr}";
                case Packet.Kinds.RegWrite:
                    return $"RW Succ={pk.Succ} Written={pk.VerifyResult[0]} Matched={pk.VerifyResult[1]} FirstDiff={pk.VerifyResult[2]}";
                default:
                    // Any other kind is logged by name only.
                    return pk.Kind.ToString();
            }
        }
        #endregion

        #region ===== Register View =====
        private SingleRegister SelectedReg()
        {
            return (SingleRegister)m_dgvReg.CurrentRow.Tag;
        }
        private void RefreshRegisters()
        {
            m_bRefreshing = true;
            foreach (DataGridViewRow row in m_dgvReg.Rows)
            {
                byte val = ((SingleRegister)row.Tag).Value;
                for (int i = 0; i < 8; i++)
                {
                    // Example: for the value 0x88, bit 7 (i = 0) and bit 3 (i = 4) are ticked and
                    // the rest are cleared.
                    row.Cells[BIT_COL + i].Value = (val >> (7 - i) & 1) == 1;
                }
                row.Cells[VALUE_COL].Value = val.ToString("X2");
            }
            m_bRefreshing = false;
        }
        /// <summary>
        /// A bit changed by the user goes into the register's value.
        /// </summary>
        private void RegCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Grid refreshes, the header row and the Addr, Name and Value columns are ignored.
            if (m_bRefreshing || e.RowIndex < 0 || e.ColumnIndex < BIT_COL || e.ColumnIndex >= VALUE_COL) return;
            DataGridViewRow row = m_dgvReg.Rows[e.RowIndex];
            SingleRegister reg = (SingleRegister)row.Tag;
            // Column 2 maps to 1 << 7 and column 9 to 1 << 0. For example, ticking column 6
            // (header 3) on 0x80 gives 0x88.
            int iBit = 1 << (VALUE_COL - 1 - e.ColumnIndex);
            // A null cell value counts as unticked.
            reg.Value = (byte)(true.Equals(row.Cells[e.ColumnIndex].Value) ? reg.Value | iBit : reg.Value & ~iBit);
            row.Cells[VALUE_COL].Value = reg.Value.ToString("X2");
        }
        #endregion

        #region ===== Monitor View =====
        private void ShowMonitorRow(int slot)
        {
            MonitorData mon = Define.MonData;
            DataGridViewCellCollection cells = m_dgvMon.Rows[slot].Cells;
            cells[1].Value = mon.Touch[slot] ? "ON" : "";
            cells[2].Value = mon.SenCount[slot];
            cells[3].Value = mon.RefCount[slot];
            cells[4].Value = mon.TouchPer[slot];
        }
        #endregion

        #region ===== Log =====
        /// <summary>
        /// Adds lines to the log box; from another thread they are handed to the form's thread.
        /// </summary>
        private void Log(params string[] lines)
        {
            if (InvokeRequired)
            {
                // BeginInvoke does not wait, so the receive thread is not held up by drawing.
                // Lines still arrive in call order.
                BeginInvoke(new Action<string[]>(Log), new object[] { lines });
                return;
            }
            // BeginUpdate and EndUpdate redraw the box once for the whole batch.
            m_lstLog.BeginUpdate();
            foreach (string sLine in lines)
            {
                m_lstLog.Items.Add($"{DateTime.Now:HH:mm:ss.fff} {sLine}");
            }
            while (m_lstLog.Items.Count > LOG_MAX_LINES) m_lstLog.Items.RemoveAt(0);
            // Scrolls the box so the newest line is in view.
            m_lstLog.TopIndex = m_lstLog.Items.Count - 1;
            m_lstLog.EndUpdate();
        }
        #endregion
    }
}
