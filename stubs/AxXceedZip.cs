// Stand-in for the Xceed Zip ActiveX control (AxXceedZipLib.AxXceedZip), which can't be had.
// The form only places it and never calls it: a plain control that lets the form load.
// Zipping is done by UtilPOP.GestionZip.
using System.ComponentModel;
using System.Windows.Forms;

namespace AxXceedZipLib
{
	public class AxXceedZip : Control, ISupportInitialize
	{
		public AxHost.State OcxState { get; set; }

		public void BeginInit() { }

		public void EndInit() { }
	}
}
