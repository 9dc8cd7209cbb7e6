/*
 * Shows a yes/no prompt whose buttons set the form's DialogResult, and keeps the "don't ask"
 * checkbox state for the caller to read through getDontShowAgain once the prompt closes.
 */
using System.Resources;

namespace PrinterPacking
{
	using System.Windows.Forms;
	using PackMethods;
    using commonnet;

    public delegate string BuildModeStringHandler(string buildMode);

    internal enum OverlapAction
    {
        AddCmb,
        CopyCmb
    };

	public partial class PriorVersionDlg : System.Windows.Forms.Form
	{
		private ResourceManager _rmApp;
		private bool _dontShowAgain;

		public PriorVersionDlg()
		{
			InitializeComponent();
			_dontShowAgain = false;

			ResourceManager rm = RaldezaUtil.GetApplicationResources();
			_rmApp = rm;
			// This replaces the text that InitializeComponent applied to PriorText, so it must run
			// after that call.
			PriorText.Text = rm.GetString("PriorVersionDlg.PriorText.Text");
		}
		
		public bool getDontShowAgain()
		{
			return _dontShowAgain;
		}
		private void bcYes_Click(object sender, System.EventArgs e)
		{
			// When the form is shown with ShowDialog, setting DialogResult closes it and becomes
			// the call's return value.
			this.DialogResult = System.Windows.Forms.DialogResult.Yes;
		}
		
		private void bcNo_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.No;
		}

		private void cbDontAsk_CheckedChanged(object sender, System.EventArgs e)
		{
			if (cbDontAsk.Checked == true)
			{
				_dontShowAgain = true;
			}
			else
			{
				_dontShowAgain = false;
			}
		}
		
	}
}
