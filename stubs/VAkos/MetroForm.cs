// Stand-in for the VAkos.MetroFramework form library (no package registry serves it): a plain
// Windows Forms window that SyroTec's admin window derives from.
using System.Windows.Forms;

namespace VAkos.MetroFramework.Forms
{
    public class MetroForm : Form
    {
    }
}
