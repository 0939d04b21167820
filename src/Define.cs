/*
 * Static holder for application-wide state: the login role, channel constants, the shared register
 * controller and monitor data, receive queues, the COM port name and references to open forms.
 */
using ADLib;
using CommonString;
using System.Collections.Generic;
using System.Windows.Forms;

namespace UnitedUI
{
    class Define
    {
        public enum LoginIds { None=-1, Engineer, Test, Work, Admin };
        /// <summary>
        /// Has no initializer, so until it is set it holds 0, which is Engineer, not None.
        /// </summary>
        public static LoginIds LoginId { get; set; }
        public static string Version { get; } = "V1.61";
        /// <summary>
        /// Sixteen touch channels plus one more at index 16.
        /// </summary>
        public const int MAX_CH_CNT = 17;
        public const int TCH_CH_CNT = 16;
        public const int DM_CH_IDX = 16;

        public static Class.GlobalVariables GV { get; set; } = new Class.GlobalVariables();

        public static MonitorData MonData { get; set; } = new MonitorData();
        /// <summary>
        /// Created when Define is first used, so its bit masks reflect LoginId at that moment.
        /// </summary>
        public static RegisterController RegControl { get; set; } = new RegisterController();

        public static Queue<string> RecvDataQue { get; set; } = new Queue<string>();
        public static Queue<Packet> RpkQue { get; set; } = new Queue<Packet>();
 
        //Connection
        public static string ComPort { get; set; }

        //Form
        public static FormLogin FrmLogin { get; set; }
        public static FormMain FrmMain { get; set; }
        /// <summary>
        /// Non-null only while the form is set. Packet checks these two for null before invoking
        /// them.
        /// </summary>
        public static FormChangeMonInterval FrmChangeMonInterval { get; set; }
        public static FormChangeI2cSpeed FrmChangeI2cSpeed { get; set; }
        public static FormChangeI2cAddr FrmChangeI2cAddr { get; set; }
    }
}
