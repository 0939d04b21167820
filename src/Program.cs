/*
 * FormMain runs only after the login dialog returns OK, so Define.RegControl, which FormMain's
 * constructor reads, already exists.
 */
using System;
using System.Windows.Forms;

namespace UnitedUI
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Define.FrmLogin = new FormLogin();
            if (Define.FrmLogin.ShowDialog() == DialogResult.OK)
            {
                Application.Run(Define.FrmMain = new FormMain());
            }
        }
    }
}
