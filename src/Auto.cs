/*
 * Describes a device's register table for the UI and turns frames of the form "@" + two-letter
 * header + payload + "#" to and from typed values. RegisterController fills the inherited register
 * dictionary with one SingleRegister per hex address, with bit names listed from bit 7 down to bit
 * 0. It then masks the blank-named bits for non-admin logins. Packet builds outgoing frames from a
 * Kinds value and parses received ones in three steps: split the header from the payload, map the
 * header to a Kind, then decode the payload by Kind. Some replies also write into shared state on
 * Define: the single-register value on RegControl, relay status on GV, and speed or interval
 * values pushed to open forms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ADLib;
using System.Threading;

namespace UnitedUI
{
    /// <summary>
    /// The keys are two-character uppercase hex addresses. SetBitEnabled indexes the table with the
    /// same literal keys, so an address changed in RegistRegisters has to be changed there too.
    /// </summary>
    class RegisterController : RegisterCotrollerBase
    {
        /// <summary>
        /// Calls the virtual RegistRegisters, so the table and its masks exist as soon as the
        /// constructor returns.
        /// </summary>
        public RegisterController()
        {
            RegistRegisters();
        }
        /// <summary>
        /// Each entry takes the address, two flags, a display name and eight bit names, with index
        /// 0 being bit 7 (as the _7 … _0 suffixes show). An empty bit name marks an unnamed
        /// position. In this table every register with the first flag true has an empty display
        /// name, and every register with it false has a name.
        /// </summary>
        public override void RegistRegisters()
        {
            // Register 00 spells out one 8-bit code over bits 7..0. Register 01 leaves bit 7
            // unnamed and holds a 7-bit field.
            m_dicReg["00"] = new SingleRegister("00",true,false, "", new string[] { "TSM16_ID_CODE_7", "TSM16_ID_CODE_6", "TSM16_ID_CODE_5", "TSM16_ID_CODE_4", "TSM16_ID_CODE_3", "TSM16_ID_CODE_2", "TSM16_ID_CODE_1", "TSM16_ID_CODE_0" });
            m_dicReg["01"] = new SingleRegister("01",true,false, "", new string[] { "", "I2C_ID_6", "I2C_ID_5", "I2C_ID_4", "I2C_ID_3", "I2C_ID_2", "I2C_ID_1", "I2C_ID_0" });
            // Each sensitivity register packs two 4-bit channel values: the even channel in bits
            // 7..4 and the odd one in bits 3..0, e.g. 02 holds CH2 high and CH1 low. Channels 1-12
            // live in 02-07, and channels 13-16 continue at 22 and 23.
            m_dicReg["02"] = new SingleRegister("02",false,false, "Sensitivity1", new string[] { "CH2_SSTVT_3", "CH2_SSTVT_2", "CH2_SSTVT_1", "CH2_SSTVT_0", "CH1_SSTVT_3", "CH1_SSTVT_2", "CH1_SSTVT_1", "CH1_SSTVT_0" });
            m_dicReg["03"] = new SingleRegister("03",false,false, "Sensitivity2", new string[] { "CH4_SSTVT_3", "CH4_SSTVT_2", "CH4_SSTVT_1", "CH4_SSTVT_0", "CH3_SSTVT_3", "CH3_SSTVT_2", "CH3_SSTVT_1", "CH3_SSTVT_0" });
            m_dicReg["04"] = new SingleRegister("04",false,false, "Sensitivity3", new string[] { "CH6_SSTVT_3", "CH6_SSTVT_2", "CH6_SSTVT_1", "CH6_SSTVT_0", "CH5_SSTVT_3", "CH5_SSTVT_2", "CH5_SSTVT_1", "CH5_SSTVT_0" });
            m_dicReg["05"] = new SingleRegister("05",false,false, "Sensitivity4", new string[] { "CH8_SSTVT_3", "CH8_SSTVT_2", "CH8_SSTVT_1", "CH8_SSTVT_0", "CH7_SSTVT_3", "CH7_SSTVT_2", "CH7_SSTVT_1", "CH7_SSTVT_0" });
            m_dicReg["06"] = new SingleRegister("06",false,false, "Sensitivity5", new string[] { "CH10_SSTVT_3", "CH10_SSTVT_2", "CH10_SSTVT_1", "CH10_SSTVT_0", "CH9_SSTVT_3", "CH9_SSTVT_2", "CH9_SSTVT_1", "CH9_SSTVT_0" });
            m_dicReg["07"] = new SingleRegister("07",false,false, "Sensitivity6", new string[] { "CH12_SSTVT_3", "CH12_SSTVT_2", "CH12_SSTVT_1", "CH12_SSTVT_0", "CH11_SSTVT_3", "CH11_SSTVT_2", "CH11_SSTVT_1", "CH11_SSTVT_0" });
            m_dicReg["08"] = new SingleRegister("08",false,false, "CTRL1", new string[] { "MODE_SEL", "FTC_1", "FTC_0", "ILC_1", "ILC_0", "RTC_2", "RTC_1", "RTC_0" });
            m_dicReg["09"] = new SingleRegister("09",false,false, "CTRL2", new string[] { "", "", "SIN_MULTI", "IMP_SEL", "SW_RST", "SLEEP", "MFM_SEL_1", "MFM_SEL_0" });
            // The pairs 0A/0B, 0C/0D and 0E/0F each split a 16-bit per-channel mask into a low
            // byte then a high byte. Bit n of the pair belongs to index n, e.g. CH_OFF_9 is bit 1
            // of 0B.
            m_dicReg["0A"] = new SingleRegister("0A",false,false, "Ref_rst1", new string[] { "CH_OFF_7", "CH_OFF_6", "CH_OFF_5", "CH_OFF_4", "CH_OFF_3", "CH_OFF_2", "CH_OFF_1", "CH_OFF_0" });
            m_dicReg["0B"] = new SingleRegister("0B",false,false, "Ref_rst2", new string[] { "CH_OFF_15", "CH_OFF_14", "CH_OFF_13", "CH_OFF_12", "CH_OFF_11", "CH_OFF_10", "CH_OFF_9", "CH_OFF_8" });
            m_dicReg["0C"] = new SingleRegister("0C",false, false, "Ch_hold1", new string[] { "CH_HOLD_7", "CH_HOLD_6", "CH_HOLD_5", "CH_HOLD_4", "CH_HOLD_3", "CH_HOLD_2", "CH_HOLD_1", "CH_HOLD_0" });
            m_dicReg["0D"] = new SingleRegister("0D",false,false, "Ch_hold2", new string[] { "CH_HOLD_15", "CH_HOLD_14", "CH_HOLD_13", "CH_HOLD_12", "CH_HOLD_11", "CH_HOLD_10", "CH_HOLD_9", "CH_HOLD_8" });
            m_dicReg["0E"] = new SingleRegister("0E",false, false, "Cal_hold1", new string[] { "CH_CAL_EN_7", "CH_CAL_EN_6", "CH_CAL_EN_5", "CH_CAL_EN_4", "CH_CAL_EN_3", "CH_CAL_EN_2", "CH_CAL_EN_1", "CH_CAL_EN_0" });
            m_dicReg["0F"] = new SingleRegister("0F",false,false, "Cal_hold2", new string[] { "CH_CAL_EN_15", "CH_CAL_EN_14", "CH_CAL_EN_13", "CH_CAL_EN_12", "CH_CAL_EN_11", "CH_CAL_EN_10", "CH_CAL_EN_9", "CH_CAL_EN_8" });
            // 14/15 and 16/17 each carry a 14-bit value: the odd address holds bits 13..8 in its
            // low six positions, and the even address holds bits 7..0.
            m_dicReg["14"] = new SingleRegister("14",true,false, "", new string[] { "LSEN_FREQ_DATA_7", "LSEN_FREQ_DATA_6", "LSEN_FREQ_DATA_5", "LSEN_FREQ_DATA_4", "LSEN_FREQ_DATA_3", "LSEN_FREQ_DATA_2", "LSEN_FREQ_DATA_1", "LSEN_FREQ_DATA_0" });
            m_dicReg["15"] = new SingleRegister("15",true,false, "", new string[] { "", "", "LSEN_FREQ_DATA_13", "LSEN_FREQ_DATA_12", "LSEN_FREQ_DATA_11", "LSEN_FREQ_DATA_10", "LSEN_FREQ_DATA_9", "LSEN_FREQ_DATA_8" });
            m_dicReg["16"] = new SingleRegister("16",true,false, "", new string[] { "LRSEN_FREQ_DATA_7", "LRSEN_FREQ_DATA_6", "LRSEN_FREQ_DATA_5", "LRSEN_FREQ_DATA_4", "LRSEN_FREQ_DATA_3", "LRSEN_FREQ_DATA_2", "LRSEN_FREQ_DATA_1", "LRSEN_FREQ_DATA_0" });
            m_dicReg["17"] = new SingleRegister("17",true,false, "", new string[] { "", "", "LRSEN_FREQ_DATA_13", "LRSEN_FREQ_DATA_12", "LRSEN_FREQ_DATA_11", "LRSEN_FREQ_DATA_10", "LRSEN_FREQ_DATA_9", "LRSEN_FREQ_DATA_8" });
            m_dicReg["20"] = new SingleRegister("20",true,false, "", new string[] { "ERROR_PERCENT_7", "ERROR_PERCENT_6", "ERROR_PERCENT_5", "ERROR_PERCENT_4", "ERROR_PERCENT_3", "ERROR_PERCENT_2", "ERROR_PERCENT_1", "ERROR_PERCENT_0" });
            m_dicReg["21"] = new SingleRegister("21",true,false, "", new string[] { "SAFE_PERCENT_7", "SAFE_PERCENT_6", "SAFE_PERCENT_5", "SAFE_PERCENT_4", "SAFE_PERCENT_3", "SAFE_PERCENT_2", "SAFE_PERCENT_1", "SAFE_PERCENT_0" });
            m_dicReg["22"] = new SingleRegister("22",false,false, "Sensitivity7", new string[] { "CH14_SSTVT_3", "CH14_SSTVT_2", "CH14_SSTVT_1", "CH14_SSTVT_0", "CH13_SSTVT_3", "CH13_SSTVT_2", "CH13_SSTVT_1", "CH13_SSTVT_0" });
            m_dicReg["23"] = new SingleRegister("23",false,false, "Sensitivity8", new string[] { "CH16_SSTVT_3", "CH16_SSTVT_2", "CH16_SSTVT_1", "CH16_SSTVT_0", "CH15_SSTVT_3", "CH15_SSTVT_2", "CH15_SSTVT_1", "CH15_SSTVT_0" });
            // 24-27 each hold a 2-bit up count in bits 4..3 and a 3-bit down count in bits 2..0,
            // with the top three bits unnamed.
            m_dicReg["24"] = new SingleRegister("24",true,false, "", new string[] { "", "", "", "NORMAL_UP_CNT_BF_1", "NORMAL_UP_CNT_BF_0", "NORMAL_DOWN_CNT_BF_2", "NORMAL_DOWN_CNT_BF_1", "NORMAL_DOWN_CNT_BF_0" });
            m_dicReg["25"] = new SingleRegister("25",true,false, "", new string[] { "", "", "", "NORMAL_UP_CNT_BS_1", "NORMAL_UP_CNT_BS_0", "NORMAL_DOWN_CNT_BS_2", "NORMAL_DOWN_CNT_BS_1", "NORMAL_DOWN_CNT_BS_0" });
            m_dicReg["26"] = new SingleRegister("26",true,false, "", new string[] { "", "", "", "HALF_UP_CNT_BF_1", "HALF_UP_CNT_BF_0", "HALF_DOWN_CNT_BF_2", "HALF_DOWN_CNT_BF_1", "HALF_DOWN_CNT_BF_0" });
            m_dicReg["27"] = new SingleRegister("27",true,false, "", new string[] { "", "", "", "HALF_UP_CNT_BS_1", "HALF_UP_CNT_BS_0", "HALF_DOWN_CNT_BS_2", "HALF_DOWN_CNT_BS_1", "HALF_DOWN_CNT_BS_0" });
            // 30 holds one 4-bit value in its low nibble. 31-38 pack sixteen more, two per
            // register, in the same high-even, low-odd order as the sensitivity registers.
            m_dicReg["30"] = new SingleRegister("30",true,false, "", new string[] { "", "", "", "", "HSSTVT_CR_3", "HSSTVT_CR_2", "HSSTVT_CR_1", "HSSTVT_CR_0" });
            m_dicReg["31"] = new SingleRegister("31",true,false, "", new string[] { "HSSTVT_CS2_3", "HSSTVT_CS2_2", "HSSTVT_CS2_1", "HSSTVT_CS2_0", "HSSTVT_CS1_3", "HSSTVT_CS1_2", "HSSTVT_CS1_1", "HSSTVT_CS1_0" });
            m_dicReg["32"] = new SingleRegister("32",true,false, "", new string[] { "HSSTVT_CS4_3", "HSSTVT_CS4_2", "HSSTVT_CS4_1", "HSSTVT_CS4_0", "HSSTVT_CS3_3", "HSSTVT_CS3_2", "HSSTVT_CS3_1", "HSSTVT_CS3_0" });
            m_dicReg["33"] = new SingleRegister("33",true,false, "", new string[] { "HSSTVT_CS6_3", "HSSTVT_CS6_2", "HSSTVT_CS6_1", "HSSTVT_CS6_0", "HSSTVT_CS5_3", "HSSTVT_CS5_2", "HSSTVT_CS5_1", "HSSTVT_CS5_0" });
            m_dicReg["34"] = new SingleRegister("34",true,false, "", new string[] { "HSSTVT_CS8_3", "HSSTVT_CS8_2", "HSSTVT_CS8_1", "HSSTVT_CS8_0", "HSSTVT_CS7_3", "HSSTVT_CS7_2", "HSSTVT_CS7_1", "HSSTVT_CS7_0" });
            m_dicReg["35"] = new SingleRegister("35",true,false, "", new string[] { "HSSTVT_CS10_3", "HSSTVT_CS10_2", "HSSTVT_CS10_1", "HSSTVT_CS10_0", "HSSTVT_CS9_3", "HSSTVT_CS9_2", "HSSTVT_CS9_1", "HSSTVT_CS9_0" });
            m_dicReg["36"] = new SingleRegister("36",true,false, "", new string[] { "HSSTVT_CS12_3", "HSSTVT_CS12_2", "HSSTVT_CS12_1", "HSSTVT_CS12_0", "HSSTVT_CS11_3", "HSSTVT_CS11_2", "HSSTVT_CS11_1", "HSSTVT_CS11_0" });
            m_dicReg["37"] = new SingleRegister("37",true,false, "", new string[] { "HSSTVT_CS14_3", "HSSTVT_CS14_2", "HSSTVT_CS14_1", "HSSTVT_CS14_0", "HSSTVT_CS13_3", "HSSTVT_CS13_2", "HSSTVT_CS13_1", "HSSTVT_CS13_0" });
            m_dicReg["38"] = new SingleRegister("38",true,false, "", new string[] { "HSSTVT_CS16_3", "HSSTVT_CS16_2", "HSSTVT_CS16_1", "HSSTVT_CS16_0", "HSSTVT_CS15_3", "HSSTVT_CS15_2", "HSSTVT_CS15_1", "HSSTVT_CS15_0" });
            m_dicReg["3B"] = new SingleRegister("3B",false,false, "Lock_mask", new string[] { "LOCK_FLAG_7", "LOCK_FLAG_6", "LOCK_FLAG_5", "LOCK_FLAG_4", "LOCK_FLAG_3", "LOCK_FLAG_2", "LOCK_FLAG_1", "LOCK_FLAG_0" });
            m_dicReg["3C"] = new SingleRegister("3C",true,false, "", new string[] { "INT_OUT_CON_7", "INT_OUT_CON_6", "INT_OUT_CON_5", "INT_OUT_CON_4", "INT_OUT_CON_3", "INT_OUT_CON_2", "INT_OUT_CON_1", "INT_OUT_CON_0" });
            m_dicReg["3D"] = new SingleRegister("3D",true,false, "", new string[] { "", "", "", "", "BIST_START_3", "BIST_START_2", "BIST_START_1", "BIST_START_0" });
            m_dicReg["3E"] = new SingleRegister("3E",true,false, "", new string[] { "", "RESULT3_0_CNT", "RESULT2_0_CNT", "RESULT1_0_CNT", "", "BIST3_RESULT", "BIST2_RESULT", "BIST1_RESULT" });
            // MON_JITT spans two registers: bits 9 and 8 sit at the top of 3F above the six-bit
            // JITT_OPTION field, and bits 7..0 fill 40.
            m_dicReg["3F"] = new SingleRegister("3F",true,false, "", new string[] { "MON_JITT_9", "MON_JITT_8", "JITT_OPTION_5", "JITT_OPTION_4", "JITT_OPTION_3", "JITT_OPTION_2", "JITT_OPTION_1", "JITT_OPTION_0" });
            m_dicReg["40"] = new SingleRegister("40",true,false, "", new string[] { "MON_JITT_7", "MON_JITT_6", "MON_JITT_5", "MON_JITT_4", "MON_JITT_3", "MON_JITT_2", "MON_JITT_1", "MON_JITT_0" });
            m_dicReg["41"] = new SingleRegister("41",false,false, "Force_en", new string[] { "FORCE_EN", "EXP_SEL", "EXP_TIME_3", "EXP_TIME_2", "EXP_TIME_1", "EXP_TIME_0", "EXP_MODE", "EXP_EN" });
            m_dicReg["42"] = new SingleRegister("42",true,false, "", new string[] { "", "", "FIT_SEL", "FAST_EN", "FAST_MODE", "HALF_SEL_2", "HALF_SEL_1", "HALF_SEL_0" });
            m_dicReg["43"] = new SingleRegister("43",true,false, "", new string[] { "HALF_TH_BF_3", "HALF_TH_BF_2", "HALF_TH_BF_1", "HALF_TH_BF_0", "HALF_TH_BS_3", "HALF_TH_BS_2", "HALF_TH_BS_1", "HALF_TH_BS_0" });
            // Packs three fields of 3, 2 and 3 bits: IDLE_TIME2 in bits 7..5, IDLE_TIME1 in 4..3
            // and IDLE_TIME0 in 2..0.
            m_dicReg["44"] = new SingleRegister("44",true,false, "", new string[] { "IDLE_TIME2_2", "IDLE_TIME2_1", "IDLE_TIME2_0", "IDLE_TIME1_1", "IDLE_TIME1_0", "IDLE_TIME0_2", "IDLE_TIME0_1", "IDLE_TIME0_0" });
            m_dicReg["45"] = new SingleRegister("45",true,false, "", new string[] { "", "", "I2C_SEL_2", "I2C_SEL_1", "I2C_SEL_0", "SEN_START_EN", "CH_OFF_MODE", "WMASK" });
            m_dicReg["46"] = new SingleRegister("46",true,false, "", new string[] { "SEN_START_TH_7", "SEN_START_TH_6", "SEN_START_TH_5", "SEN_START_TH_4", "SEN_START_TH_3", "SEN_START_TH_2", "SEN_START_TH_1", "SEN_START_TH_0" });
           
            // Runs before the count is taken, so the masks see the full table. The count includes
            // every register added above, 49 in all.
            SetBitEnabled();
            m_iTotalRegCnt = m_dicReg.Count;
        }
        /// <summary>
        /// Reads Define.LoginId when it runs, so the masks match the login at that moment and do
        /// not follow a later change unless this is called again. Registers not listed here, and
        /// all registers for Admin, keep whatever BitEnabled SingleRegister gives them.
        /// </summary>
        public override void SetBitEnabled()
        {
            if (Define.LoginId != Define.LoginIds.Admin)
            {
                // Each register with blank bit names gets a mask that is false exactly at those
                // blank positions, with index 0 being bit 7.
                m_dicReg["01"].BitEnabled = new bool[] { false, true,true,true,true,true,true,true };

                m_dicReg["09"].BitEnabled = new bool[] { false, false,true,true,true,true,true,true };

                m_dicReg["15"].BitEnabled = new bool[] { false, false,true,true,true,true,true,true };
                m_dicReg["17"].BitEnabled = new bool[] { false, false,true,true,true,true,true,true };

                m_dicReg["24"].BitEnabled = new bool[] { false, false,false,true,true,true,true,true };
                m_dicReg["25"].BitEnabled = new bool[] { false, false,false,true,true,true,true,true };
                m_dicReg["26"].BitEnabled = new bool[] { false, false,false,true,true,true,true,true };
                m_dicReg["27"].BitEnabled = new bool[] { false, false,false,true,true,true,true,true };
                
                m_dicReg["30"].BitEnabled = new bool[] { false, false,false,false,true,true,true,true };

                m_dicReg["3D"].BitEnabled = new bool[] { false,  false,false,false,true,true,true,true };
                // 3E has blank names at bits 7 and 3, so false sits at indices 0 and 4 and the six
                // result bits stay editable.
                m_dicReg["3E"].BitEnabled = new bool[] { false, true, true,true,false,true,true,true };
                
                m_dicReg["42"].BitEnabled = new bool[] { false, false,true,true,true,true,true,true };

                m_dicReg["45"].BitEnabled = new bool[] { false, false,true,true,true,true,true,true };
            }
        }
    }
    /// <summary>
    /// IsPacket is true only when the header was known and the payload decoded without an
    /// exception, so callers check it before trusting Kind or any parsed field.
    /// </summary>
    class Packet
    {
        #region ===== Member Variable =====
        /// <summary>
        /// Entries are listed in the same order as the Kinds values 0..18, because
        /// GetSendPacketString picks a header by position, not by lookup. Reordering either list
        /// would make it send the wrong header.
        /// </summary>
        private static Dictionary<string, Kinds> m_dicPacket = new Dictionary<string, Kinds>()
        {
            { "RT", Kinds.RegMonTouch},
            { "RP", Kinds.RegMonDetails},
            { "RX", Kinds.RegSingleRead},
            { "RY", Kinds.RegSingleWrite},
            { "RR", Kinds.RegRead},
            { "RW", Kinds.RegWrite},
            { "RA", Kinds.RegReadBaseInfo},
            { "RI", Kinds.RegSwReset},
            { "RC", Kinds.RegReadI2cAddr},
            { "RH", Kinds.RegWriteI2cAddr},
            { "RD", Kinds.RegHwReset},
            { "MR", Kinds.MonReadMonInterval},
            { "MW", Kinds.MonSetMonInterval},
            { "HR", Kinds.HwReadRelayStatus},
            { "HW", Kinds.HwSetRelay},
            { "HF", Kinds.HwReadJigFwVer},
            { "HL", Kinds.HwReadJigLibVer},
            { "HD", Kinds.HwReadJigI2cSpeed},
            { "HP", Kinds.HwSetJigI2cSpeed }
        };
        #endregion

        #region ===== Enum =====
        /// <summary>
        /// None is -1 and has no header, so it cannot be sent.
        /// </summary>
        public enum Kinds { None=-1, RegMonTouch, RegMonDetails, RegSingleRead, RegSingleWrite, RegRead, RegWrite, RegReadBaseInfo, RegSwReset, RegReadI2cAddr, RegWriteI2cAddr, RegHwReset , MonReadMonInterval, MonSetMonInterval, HwReadRelayStatus, HwSetRelay, HwReadJigFwVer , HwReadJigLibVer, HwReadJigI2cSpeed, HwSetJigI2cSpeed}
        #endregion

        #region ===== Member Variable =====
        /// <summary>
        /// Set when the header matches a known kind, and cleared again if payload decoding throws.
        /// </summary>
        private bool m_bPKData;
        /// <summary>
        /// The whole received frame, including the leading '@' and the trailing '#'.
        /// </summary>
        private string m_sRecv;
        private Kinds m_PKKind;
        /// <summary>
        /// Characters 1-2 of the frame. The payload is everything between them and the final
        /// character.
        /// </summary>
        private string m_sHead;
        private string m_sData;

        //Touch Monitor
        private string m_sTouch;  //"1"=Active "0" = Inactive

        //Channel Monitor
        private byte m_ch;
        /// <summary>
        /// Register count from an RR reply: -1 when the reply reports FF or 0, otherwise 1-254.
        /// </summary>
        private int m_iRCnt;
        private string m_sRegData;  //Read Register DATA
        private string m_sI2cAddr; //Read I2C address

        /// <summary>
        /// "S" or "F" for RR replies, "S" for RX replies, and for RW replies the payload's first
        /// character as received.
        /// </summary>
        private string m_sSucc;

        private string m_sFWVer;
        private string m_sMakeDate;
        private string m_sFWTargetIC;

        /// <summary>
        /// These three come from RP replies, each decoded from hex.
        /// </summary>
        private ushort m_senCnt;
        private ushort m_refCnt;
        private byte m_touchPer;

        private string m_jigLibVer;

        //Jig Packet
        private ushort m_jigI2cSpeed;

        //Set Interval
        private ushort m_monInterval;
        #endregion

        #region ===== Property =====
        public string JigLibVer { get => m_jigLibVer; set => m_jigLibVer = value; }
        public bool IsPacket { get => m_bPKData; }
        public Kinds Kind { get => m_PKKind; }

        public byte    Channel   { get => m_ch; }
        public int     RCount    { get => m_iRCnt; }
        public string  RegData   { get => m_sRegData; }
        public string  I2cAddr       { get => m_sI2cAddr; }

        public string  Succ      { get => m_sSucc; }
        /// <summary>
        /// Three 2-character fields from an RW reply. They stay null for every other kind.
        /// </summary>
        public string[] VerifyResult {get;} = new string[3];

        public string Touch { get => m_sTouch;  }
        public string FWVersion { get => m_sFWVer; }
       
        public string FWMakeDate { get => m_sMakeDate; }

        public string FWTargetIC { get => m_sFWTargetIC; }
        public ushort SenCount { get => m_senCnt;    }
        public ushort RefCount { get => m_refCnt; }
        public byte TouchPer { get => m_touchPer; set=>m_touchPer =value; }
        #endregion
        #region ===== Initial =====
        /// <summary>
        /// A blank packet: Kind None and IsPacket false. The parsing constructors skip this, so
        /// fields they don't set keep type defaults, e.g. Kind is 0 (RegMonTouch) until parsing
        /// sets it.
        /// </summary>
        public Packet()
        {
            m_bPKData = false;
            m_PKKind = Kinds.None;
            m_sRecv = "";
            m_sHead = "";
            m_sData = "";
            m_sTouch = "";
            m_ch = 0;
            m_iRCnt = 0;
            m_sRegData = "";
            m_sI2cAddr = "";
            m_sSucc = "";
            m_sFWVer = "";
            m_sMakeDate = "";
            m_sFWTargetIC = "";
            m_touchPer = 0;
        }
        /// <summary>
        /// Parses at once. A frame shorter than four characters throws from Substring here, outside
        /// the catch in _set_pk.
        /// </summary>
        public Packet(string recvdata)
        {
            RecvSet(recvdata);
        }
        /// <summary>
        /// Copies the header, raw text, kind and the touch, channel, percent, register, address,
        /// success and firmware fields of pk.
        /// </summary>
        public Packet(Packet pk)
        {
            RecvSet(pk);
        }
        #endregion
        #region ===== Method =====
        public static string GetSendPacketString(params object[] args)
        {
            string sInfo = "";
            Kinds Kind = (Kinds)args[0];
            // Picks the header by position, e.g. RegRead = 4 selects the fifth entry, "RR".
            // Passing None (-1) makes ElementAt throw.
            string head = m_dicPacket.ElementAt((int)args[0]).Key;
            switch (Kind)
            {
                case Kinds.RegSingleRead: //"@RX06#" : Read
                case Kinds.RegSingleWrite: //"@RY06FF#" : Write
                case Kinds.RegRead: //"@RR#"
                case Kinds.RegWrite: //"@RW0201055E0102555E0103555E0104055E#";
                case Kinds.RegWriteI2cAddr:
                case Kinds.MonSetMonInterval:
                case Kinds.HwSetRelay:
                case Kinds.HwSetJigI2cSpeed:
                    // args[1] must be present and be a string, even for RegRead, whose frame
                    // carries an empty payload.
                    sInfo = (string)args[1]; //i2c addr or strdata
                    break;
                case Kinds.RegMonTouch:
                case Kinds.RegMonDetails:
                    sInfo = (bool)args[1] ? "E" : "D";
                    break;
            }
            // Kinds with no case above, such as RegReadBaseInfo or RegSwReset, get no payload,
            // e.g. "@RA#".
            return "@" + head + sInfo + "#";
        }
        /// <summary>
        /// Does not reset earlier results, so on a reused Packet any field the new kind doesn't set
        /// keeps its old value.
        /// </summary>
        public virtual void RecvSet(string recvdata)
        {
            m_sRecv = recvdata;
            m_sHead = m_sRecv.Substring(1, 2);
            _set_pkkind();
            // Length - 4 drops '@', the two header characters and '#'. E.g. "@RX06FF#" (8
            // characters) gives Substring(3, 4) = "06FF".
            m_sData = m_sRecv.Substring(3, m_sRecv.Length - 2 - 2);
            _set_pk();
        }
        public virtual void RecvSet(Packet pk)
        {
            m_bPKData = pk.m_bPKData;
            m_PKKind = pk.m_PKKind;
            m_sRecv = pk.m_sRecv;
            m_sHead = pk.m_sHead;
            m_sData = pk.m_sData;
            m_sTouch = pk.m_sTouch;
            m_ch = pk.m_ch;
            m_touchPer = pk.m_touchPer;
            m_iRCnt = pk.m_iRCnt;
            m_sRegData = pk.m_sRegData;
            m_sI2cAddr = pk.m_sI2cAddr;
            m_sSucc = pk.m_sSucc;
            m_sFWVer = pk.m_sFWVer;
            m_sMakeDate = pk.m_sMakeDate;
            m_sFWTargetIC = pk.m_sFWTargetIC;
        }
        /// <summary>
        /// Mirrors m_dicPacket in reverse.
        /// </summary>
        private void _set_pkkind()
        {
            m_bPKData = true;
            switch (m_sHead)
            {
                case "RT":
                    m_PKKind = Kinds.RegMonTouch;
                    break;
                case "RP":
                    m_PKKind = Kinds.RegMonDetails;
                    break;
                case "RR":
                    m_PKKind = Kinds.RegRead;
                    break;
                case "RW":
                    m_PKKind = Kinds.RegWrite;
                    break;
                case "RX":
                    m_PKKind = Kinds.RegSingleRead;
                    break;
                case "RY":
                    m_PKKind = Kinds.RegSingleWrite;
                    break;
                case "RA":
                    m_PKKind = Kinds.RegReadBaseInfo;
                    break;
                case "RI":
                    m_PKKind = Kinds.RegSwReset;
                    break;
                case "RC":
                    m_PKKind = Kinds.RegReadI2cAddr;
                    break;
                case "RH":
                    m_PKKind = Kinds.RegWriteI2cAddr;
                    break;
                case "RD":
                    m_PKKind = Kinds.RegHwReset;
                    break;
                case "MR":
                    m_PKKind = Kinds.MonReadMonInterval;
                    break;
                case "MW":
                    m_PKKind = Kinds.MonSetMonInterval;
                    break;
                case "HR":
                    m_PKKind = Kinds.HwReadRelayStatus;
                    break;
                case "HW":
                    m_PKKind = Kinds.HwSetRelay;
                    break;
                case "HF":
                    m_PKKind = Kinds.HwReadJigFwVer;
                    break;
                case "HL":
                    m_PKKind = Kinds.HwReadJigLibVer;
                    break;
                case "HD":
                    m_PKKind = Kinds.HwReadJigI2cSpeed;
                    break;
                case "HP":
                    m_PKKind = Kinds.HwSetJigI2cSpeed;
                    break;
                default:
                    // An unknown header leaves Kind as it was, and _set_pk still runs for that old
                    // Kind.
                    m_bPKData = false;
                    break;
            }
        }
        /// <summary>
        /// Decodes m_sData by Kind. Kinds with no case here, such as RegSwReset or HwSetRelay, keep
        /// only their header and raw payload.
        /// </summary>
        private void _set_pk()
        {
            try
            {
                switch (m_PKKind)
                {

                    case Kinds.RegMonTouch: //Touch ON(1)/OFF(0)
                        m_sTouch = m_sData;
                        break;
                    case Kinds.RegMonDetails: //Send Monitor
                        // Payload layout is channel (2 hex chars), sensing count (4), reference
                        // count (4), percent (2). E.g. "0A12340FA064" gives channel 10, counts
                        // 4660 and 4000, and 100 percent.
                        m_ch = Convert.ToByte(m_sData.Substring(0, 2),16);

                        m_senCnt = Convert.ToUInt16(m_sData.Substring(2, 4), 16);
                        m_refCnt = Convert.ToUInt16(m_sData.Substring(6, 4), 16);
                        m_touchPer = Convert.ToByte(m_sData.Substring(10, 2), 16);
                        break;
                    case Kinds.RegReadI2cAddr:
                    case Kinds.RegWriteI2cAddr:
                        m_sI2cAddr = m_sData.Substring(0, 2);
                        break;
                    case Kinds.RegRead: //Read Register
                        // ToInt16 reads "FF" as 255, which is positive, so the separate text check
                        // is what turns it into the failure marker. Two hex digits can never be
                        // negative, so every reply ends up either -1/"F" or count/"S".
                        m_iRCnt = Convert.ToInt16(m_sData.Substring(0, 2), 16);
                        if (m_sData.Substring(0, 2) == "FF" || m_iRCnt == 0)
                        {
                            m_iRCnt = -1;
                            m_sSucc = "F";
                        }
                        if (m_iRCnt > 0)
                        {
                            m_sSucc = "S";
                            // Everything after the 2-character count. E.g. "0206FF07AA" gives a
                            // count of 2 and RegData "06FF07AA".
                            m_sRegData = m_sData.Substring(2);
                        }
                        break;

                    case Kinds.RegWrite:
                            // Needs at least seven characters: one success character, then three
                            // 2-character verify fields. E.g. "S01AB5E" gives "01", "AB" and "5E".
                            m_sSucc = m_sData.Substring(0, 1);
                            VerifyResult[0] = m_sData.Substring(1, 2);
                        VerifyResult[1] = m_sData.Substring(3, 2);
                        VerifyResult[2] = m_sData.Substring(5, 2);
                        break;
                    case Kinds.HwReadRelayStatus:
                            // The raw payload goes straight to the shared relay object on
                            // Define.GV.
                            Define.GV.Relay.Set(m_sData);                      
                        break;
                    case Kinds.HwReadJigFwVer:
                        // Needs at least 13 characters: 5 for the version, 8 for the date, and the
                        // rest for the target IC.
                        m_sFWVer = m_sData.Substring(0,5); //V1.50
                        m_sMakeDate = m_sData.Substring(5,8);
                        m_sFWTargetIC = m_sData.Substring(13);
                        break;
                    case Kinds.RegSingleRead: //@RX06FF#
                        // Set before the Substring calls, so a short payload still leaves Succ "S"
                        // while IsPacket becomes false.
                        m_sSucc = "S";
                        // Stores address and value on the shared Define.RegControl, then hands
                        // them to ForceSetVal so the register table picks up the read value.
                        Define.RegControl.OneByteAddr = m_sData.Substring(0, 2);
                        Define.RegControl.OneByteVal = m_sData.Substring(2, 2);

                        //register setting to form
                        Define.RegControl.ForceSetVal(Define.RegControl.OneByteAddr, Define.RegControl.OneByteVal);
                        break;
                    case Kinds.HwReadJigLibVer:
                        m_jigLibVer = m_sData;
                        break;
                    case Kinds.HwReadJigI2cSpeed:
                    case Kinds.HwSetJigI2cSpeed:
                        // The whole payload is one hex number, e.g. "0190" is 400. The form only
                        // receives it while FrmChangeI2cSpeed is set.
                        m_jigI2cSpeed = Convert.ToUInt16(m_sData, 16);
                        if (Define.FrmChangeI2cSpeed != null)
                        {
                            Define.FrmChangeI2cSpeed.Invoke(Define.GV.delDisplaySpeed, m_jigI2cSpeed);
                        }
                        break;

                    case Kinds.MonReadMonInterval:
                    case Kinds.MonSetMonInterval:
                        // Same hex decoding as the I2C speed. The value only reaches
                        // FormChangeMonInterval while that reference is non-null.
                        m_monInterval = Convert.ToUInt16(m_sData, 16);
                        if (Define.FrmChangeMonInterval != null)
                        {
                            Define.FrmChangeMonInterval.Invoke(Define.GV.delDisplayMonInterval, m_monInterval); //데이터 넘김
                        }
                        break;

                }
            }
            catch(Exception ex)
            {
                // Substring range errors and Convert format or overflow errors end up here. Fields
                // assigned before the failure keep their values, but IsPacket turns false.
                SystemLog.ERROUT($"[Packet][_set_pk() : {m_sData}]");
                SystemLog.ExceptionLog(ex);
                m_bPKData = false;
                return;
            }
        }
        #endregion
    }
}
