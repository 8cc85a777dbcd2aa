using System;
using System.Windows.Forms;

namespace ZaltaVel.Setup
{
	static class Program
	{
		/// <summary>
		/// The resolve handler is registered before any form is created, so types from embedded
		/// libraries can load; the temp copies are removed when the wizard closes.
		/// </summary>
		[STAThread]
		static void Main()
		{
			AssemblyLoader.Setup();
			try
			{
				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault(false);
				Application.Run(new frmMain());
			}
			finally
			{
				AssemblyLoader.TearDown();
			}
		}
	}
}
