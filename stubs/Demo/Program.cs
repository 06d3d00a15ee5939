// Stands in for the product's demo program (Demo.exe), which the HunterUSB Product page's Play Demo
// starts from the control panel's folder: a window that says what it stands in for.

using System.Windows.Forms;

namespace Demo
{
    static class Program
    {
        static void Main()
        {
            MessageBox.Show("Stand-in for the product's demo program: the real one plays the product's demonstration.", "Demo");
        }
    }
}
