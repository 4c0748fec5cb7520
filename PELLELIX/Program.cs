using System;
using System.Windows.Forms;

namespace PELLELIX
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// Runs the main form's message loop until it closes.
			Application.Run(new MainForm());
		}
	}
}
