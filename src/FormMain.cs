using System.Windows.Forms;

namespace UnitedUI
{
    class FormMain : Form
    {
        public FormMain()
        {
            Text = $"UnitedUI {Define.Version} - {Define.LoginId}";
        }
    }
}
