using System;
using System.Collections.Generic;

namespace ADLib
{
    /// <summary>
    /// Base of a register table keyed by two-digit uppercase hex address, in the order the
    /// registers were added.
    /// </summary>
    abstract class RegisterCotrollerBase
    {
        #region ===== Member Variable =====
        protected Dictionary<string, SingleRegister> m_dicReg = new Dictionary<string, SingleRegister>();
        protected int m_iTotalRegCnt;
        #endregion

        #region ===== Property =====
        public string OneByteAddr { get; set; }
        public string OneByteVal { get; set; }
        /// <summary>
        /// The registers in table order.
        /// </summary>
        public IEnumerable<SingleRegister> Registers { get => m_dicReg.Values; }
        #endregion

        #region ===== Method =====
        public abstract void RegistRegisters();
        public abstract void SetBitEnabled();
        /// <summary>
        /// Sets the whole byte whatever the masks say: values read from the chip arrive here.
        /// </summary>
        public void ForceSetVal(string addr, string hexVal)
        {
            m_dicReg[addr].Value = Convert.ToByte(hexVal, 16);
        }
        #endregion
    }
}
