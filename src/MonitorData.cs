namespace UnitedUI
{
    /// <summary>
    /// The monitor values per slot: 0..15 are CH1..CH16, Define.DM_CH_IDX is the DM channel.
    /// </summary>
    class MonitorData
    {
        public bool[] Touch { get; } = new bool[Define.MAX_CH_CNT];
        public ushort[] SenCount { get; } = new ushort[Define.MAX_CH_CNT];
        public ushort[] RefCount { get; } = new ushort[Define.MAX_CH_CNT];
        public byte[] TouchPer { get; } = new byte[Define.MAX_CH_CNT];
    }
}
