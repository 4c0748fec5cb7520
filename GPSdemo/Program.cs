using System;

namespace GPSdemo {
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [MTAThread]
        static void Main()
        {
            // Runs the message loop until Form1 closes, which ends the program.
            System.Windows.Forms.Application.Run(new Form1());
        }
    }
}
