/*
 * Holds static settings shared across the form, and for each of the four jigs a reset and fill
 * pair that passes that jig's progress bar to ThreadSafety with 0 or 100.
 */
using System.IO.Ports;
using System.Windows.Forms;


using FBupdate;
using MyNI;

namespace ObnoNor
{
	public partial class MainForm : Form,IMessageFilter
	{
		#region 参数
		/// <summary>
		/// These fields are static, so every MainForm instance reads and writes the same values.
		/// </summary>
		public static int testInstrument = 0 ;
		public static string serverIP = string.Empty ;
		public static bool isGPSSignalOpen = false ;
		#endregion
		#region 进度条
		private void ResetProgressBar1() {
			ThreadSafety( progressBar1 , 0) ;
		}
		
		private void FillProgressBar1() {
			ThreadSafety( progressBar1 , 100) ;
		}
		
		private void ResetProgressBar2() {
			ThreadSafety( progressBar2 , 0) ;
		}
		
		private void FillProgressBar2() {
			ThreadSafety( progressBar2 , 100) ;
		}
		
		private void ResetProgressBar3() {
			ThreadSafety( progressBar3 , 0) ;
		}
		
		private void FillProgressBar3() {
			ThreadSafety( progressBar3 , 100) ;
		}
		
		private void ResetProgressBar4() {
			ThreadSafety( progressBar4 , 0) ;
		}
		
		private void FillProgressBar4() {
			ThreadSafety( progressBar4 , 100) ;
		}
		#endregion
	}
}
