namespace PrinterOptions
{
	using System;
	using System.ComponentModel;
	using System.Globalization;
	using System.Windows.Forms;
	using ButtonPanel;

	using commonnet;

	public partial class PrinterOptionsControl
	{
		// The scale box: a positive number, else the error mark and the previous value back.
		// A new scale deletes the slices (after asking) and resizes the STL in insight.
		private void cbcScale_Validating(object sender, CancelEventArgs e)
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(PrinterOptionsControl));
			float scale;
			if (!float.TryParse(cbcScale.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out scale) || scale <= 0f)
			{
				errorProvider1.SetError(cbcScale, resources.GetString("cbcScale.Error"));
				// Puts back the last accepted scale; e.Cancel stays false, so focus still leaves
				// the box.
				SetScaleText(_prevScaleValue);
				return;
			}
			errorProvider1.SetError(cbcScale, "");
			// An unchanged value neither prompts nor touches the slices.
			if (scale == _prevScaleValue)
			{
				return;
			}
			if (ButtonPanelControl._buttons.DeleteLayersWithPrompt(this, resources.GetString("cbcScale.DeleteLayers"), _rmStr.GetString("ConfirmLayerDeletion")) == DialogResult.Yes)
			{
				_prevScaleValue = scale;
				_stlSize.SetScale(this, scale, true);
				if (RaldezaUtil.IsCatalystEX() || RaldezaUtil.IsDesignjet3D())
				{
					ButtonPanelControl._buttons.Source = PrintSource.Stl;
				}
			}
			else
			{
				// Declining keeps the slices and shows the previous scale again.
				SetScaleText(_prevScaleValue);
			}
		}
	}
}
