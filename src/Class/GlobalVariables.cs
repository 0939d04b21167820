namespace UnitedUI.Class
{
    delegate void DelDisplayValue(ushort value);

    /// <summary>
    /// State shared between Packet and the forms.
    /// </summary>
    class GlobalVariables
    {
        public RelayStatus Relay { get; } = new RelayStatus();
        /// <summary>
        /// Set by the I2C speed and monitor interval forms to their display method.
        /// </summary>
        public DelDisplayValue delDisplaySpeed;
        public DelDisplayValue delDisplayMonInterval;
    }

    /// <summary>
    /// The relay status text of the last HR reply: one char a relay, '1' on.
    /// </summary>
    class RelayStatus
    {
        public string Status { get; private set; } = "";

        public void Set(string status)
        {
            Status = status;
        }
    }
}
