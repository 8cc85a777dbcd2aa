/*
 * Lets a setup page ask its frmMain, as direct parent or containing form, to highlight Next;
 * errors are swallowed.
 */
using System.Windows.Forms;

namespace ZaltaVel.Setup {
	public static class OsaSetupControl {

		internal static void WaitForNextClick(this UserControl self) {
			try {
				var parentMain = self.Parent as frmMain;
				if (parentMain != null) {
					parentMain.HighlightNextButton();
				} else {
					(self.ParentForm as frmMain)?.HighlightNextButton();
				}
			} catch { }
		}


	}
}
