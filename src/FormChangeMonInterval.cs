using System.Windows.Forms;

namespace UnitedUI
{
    class FormChangeMonInterval : Form
    {
    }
}
