namespace ADLib
{
    /// <summary>
    /// One byte-wide register: its address, name, bit names (bit 7 first) and which bits the
    /// user may change.
    /// </summary>
    class SingleRegister
    {
        #region ===== Property =====
        public string Addr { get; }
        public string Name { get; }
        public string[] BitNames { get; }
        public bool[] BitEnabled { get; set; } = new bool[] { true, true, true, true, true, true, true, true };
        public byte Value { get; set; }
        #endregion

        #region ===== Initial =====
        public SingleRegister(string addr, bool bOption1, bool bOption2, string name, string[] bitNames)
        {
            Addr = addr;
            Name = name;
            BitNames = bitNames;
        }
        #endregion
    }
}
