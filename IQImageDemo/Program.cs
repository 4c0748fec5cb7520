using System;
using System.Windows.Forms;

namespace MiveRix.SmartDevice
{
    /// <summary>
    /// Starts the program with the main form.
    /// </summary>
    static class Program
    {
        [MTAThread]
        static void Main()
        {
            Application.Run(new IQImage());
        }
    }
}
