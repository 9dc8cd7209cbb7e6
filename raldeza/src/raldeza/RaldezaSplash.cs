/*
 * A borderless, centered form without a taskbar button, whose single filling label shows the
 * product name from the application resources and the version.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using commonnet;

namespace raldeza
{
	// Splash window shown while the main window is built.
	public class RaldezaSplash : Form
	{
		private Label lcProductName;

		public RaldezaSplash()
		{
			InitializeComponent();
			lcProductName.Text = string.Format("{0} {1}", RaldezaUtil.GetApplicationResources().GetString("ProductNameText"), RaldezaUtil.AppVersion);
		}

		private void InitializeComponent()
		{
			this.lcProductName = new System.Windows.Forms.Label();
			this.SuspendLayout();
			//
			// lcProductName
			//
			this.lcProductName.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lcProductName.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold);
			this.lcProductName.ForeColor = System.Drawing.Color.FromArgb(170, 0, 0);
			this.lcProductName.Name = "lcProductName";
			this.lcProductName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			//
			// RaldezaSplash
			//
			this.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.ClientSize = new System.Drawing.Size(400, 240);
			this.Controls.Add(this.lcProductName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "RaldezaSplash";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
		}
	}
}
