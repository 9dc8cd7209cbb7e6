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
	// The model view (PrinterPreview) on the main window: STL size panel and measure.
	public class PrinterPreviewTests
	{
		/// <summary>
		/// Runs RaldezaTests' static constructor before any test here builds a Form1, whichever
		/// test class xunit starts first.
		/// </summary>
		static PrinterPreviewTests()
		{
			// the main window's settings folder and entry assembly, as RaldezaTests sets them up
			RuntimeHelpers.RunClassConstructor(typeof(RaldezaTests).TypeHandle);
		}

		static object Field(object o, string name)
		{
			// Looks only at fields declared on the object's own type, so a field of a base class
			// is not found and GetValue then throws NullReferenceException.
			return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		// The size panel's "label: X Y Z" text
		static string SizePanel(PrinterPreviewControl preview)
		{
			return string.Format("{0} {1} {2} {3}", ((Label)Field(preview, "lblStlSize")).Text,
				((Label)Field(preview, "xSize")).Text, ((Label)Field(preview, "ySize")).Text, ((Label)Field(preview, "zSize")).Text);
		}

		// Opens the box STL from Form1's command line in the given display units and runs check on its model view.
		static void WithBoxOpen(string displayUnits, Action<PrinterPreviewControl, DisplayUnits> check)
		{
			string stl = Path.Combine(Path.GetDirectoryName(typeof(PrinterPreviewTests).Assembly.Location), "data", "PrinterPreview", "box_2x1x0.5.stl");
			Form1 form = new Form1(stl);
			DisplayUnits units = (DisplayUnits)Field(form, "_displayUnits");
			try
			{
				units.SetUnits(form, displayUnits);
				form.Show();
				// Lets the form's pending messages run so the preview holds the opened model
				// before check reads it.
				Application.DoEvents();
				check((PrinterPreviewControl)Field(form, "_printerPreview"), units);
			}
			finally
			{
				// In finally, so a failed assertion still closes the window.
				form.Close();
				form.Dispose();
			}
		}

		[Fact]
		public void SizePanelShowsTheOpenedStlInTheDisplayUnits()
		{
			WithBoxOpen("inches", delegate(PrinterPreviewControl preview, DisplayUnits units)
			{
				Assert.Equal("STL Size (in): 2.00 1.00 0.50", SizePanel(preview));
				units.SetUnits(this, "mm");
				// The same box at 25.4 mm to the inch: 2 in is 50.8, 1 in is 25.4 and 0.5 in is
				// 12.7.
				Assert.Equal("STL Size (mm): 50.8 25.4 12.7", SizePanel(preview));
			});
		}

		[Fact]
		public void MeasureShowsTheEngineValuesInTheDisplayUnits()
		{
			WithBoxOpen("mm", delegate(PrinterPreviewControl preview, DisplayUnits units)
			{
				((MenuItem)Field(preview, "mnuMeasure")).PerformClick();
				// the left button comes up in the view's window
				GLNativeWindow view = (GLNativeWindow)Field(preview, "glWindow");
				// 0x0202 is WM_LBUTTONUP, the release that ends the measure.
				Message up = Message.Create(view.Handle, 0x0202, IntPtr.Zero, IntPtr.Zero);
				object[] args = new object[] { up };
				// WndProc is protected, so it is reached through reflection; the message is passed
				// boxed in args.
				typeof(GLNativeWindow).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view, args);
				string msg = null;
				StatusMsgType type = StatusMsgType.Error;
				RaldezaStatusBar.GetStatusText(ref msg, ref type);
				// d is the diagonal of w and h: sqrt(50.80² + 25.40²) = sqrt(3225.80), about
				// 56.80.
				Assert.Equal("Measure:  w = 50.80   h = 25.40   d = 56.80", msg);
			});
		}
	}
}
