using System.Windows.Forms;

namespace UnitedUI
{
    class FormChangeI2cAddr : Form
    {
    }
}
