using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using commonnet;
using PrinterPreview;
using raldeza;
using Xunit;

namespace Tests
{
	// The model view (011 PrinterPreview) on the main window: STL size panel and measure.
	public class PrinterPreviewTests
	{
		static PrinterPreviewTests()
		{
			// the main window's settings folder and entry assembly, as RaldezaTests sets them up
			RuntimeHelpers.RunClassConstructor(typeof(RaldezaTests).TypeHandle);
		}

		static object Field(object o, string name)
		{
			return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		// The size panel's "label: X Y Z" text
		static string SizePanel(PrinterPreviewControl preview)
		{
			return string.Format("{0} {1} {2} {3}", ((Label)Field(preview, "lblStlSize")).Text,
				((Label)Field(preview, "xSize")).Text, ((Label)Field(preview, "ySize")).Text, ((Label)Field(preview, "zSize")).Text);
		}

		[Fact]
		public void SizePanelShowsTheOpenedStlInTheDisplayUnits()
		{
			string stl = Path.Combine(Path.GetDirectoryName(typeof(PrinterPreviewTests).Assembly.Location), "data", "011", "box_2x1x0.5.stl");
			Form1 form = new Form1(stl);
			DisplayUnits units = (DisplayUnits)Field(form, "_displayUnits");
			PrinterPreviewControl preview = (PrinterPreviewControl)Field(form, "_printerPreview");
			try
			{
				units.SetUnits(form, "inches");
				form.Show();
				Application.DoEvents();
				Assert.Equal("STL Size (in): 2.00 1.00 0.50", SizePanel(preview));

				units.SetUnits(form, "mm");
				Assert.Equal("STL Size (mm): 50.8 25.4 12.7", SizePanel(preview));
			}
			finally
			{
				form.Close();
				form.Dispose();
			}
		}
	}
}
