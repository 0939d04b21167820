/*
 * These constants are the texts that the login, main and setting forms return, log or show when
 * the input or the port is unusable.
 */
namespace CommonString
{
    /// <summary>
    /// The message texts that the forms show.
    /// </summary>
    static class Messages
    {
        public const string EmptyPort = "Choose or type a COM port.";
        public const string PortNotOpen = "The port is not open; nothing was sent.";
        public const string ReadAllFailed = "Read All failed.";
        /// <summary>
        /// This text goes with the default ToPayload parse, which uses NumberStyles.None: digits
        /// only, so a sign or a value over 65535 is refused.
        /// </summary>
        public const string BadDecimal = "Type a whole number from 0 to 65535.";
        public const string BadHexByte = "Type a hex address of at most two digits (00..FF).";
    }
}
