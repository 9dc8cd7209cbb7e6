/*
 * Each test drives one part of the shared library and, where the library forwards state to the
 * engine, checks the engine's reply as well. The static constructor sets the CatalystEX flag and
 * builds the single status bar before any test runs, and tests that post messages read them back
 * with GetStatusText. Engine variables and the status bar outlive each test, so the status-bar
 * test clears the bar in finally and the option-list test sets partInteriorStyle back to solid.
 * The grid test builds two identically configured grids and copies settings from one to the other.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using commonnet;
using StatusBarProgress;
using Xunit;

namespace Tests
{
	// The shared library (commonnet) as the panels call it: display units, CMB names, pack comments,
	// modeler status, the status bar, engine option lists and grid settings.
	public class CommonnetTests
	{
		// One status bar, created as the program creates it; RaldezaStatusBar's static calls go to it.
		private static readonly RaldezaStatusBar _statusBar;

		[DllImport("insight.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern void doInsightCmd([MarshalAs(UnmanagedType.LPWStr)] string wcCmd, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder wcResult, int length);

		static CommonnetTests()
		{
			RaldezaUtil.SetCatalystEXFlag(true);
			_statusBar = new RaldezaStatusBar();
		}

		private static string InsightReply(string cmd)
		{
			// The reply is cut to the 200-character capacity.
			StringBuilder result = new StringBuilder(200);
			doInsightCmd(cmd, result, result.Capacity);
			return result.ToString();
		}

		[Fact]
		public void DisplayUnitsSwitchTellsTheEnginesAndConvertsBothWays()
		{
			DisplayUnits units = new DisplayUnits();
			object owner = new object();
			int changes = 0;
			units.UnitChangeEvent += delegate(object subj, object o)
			{
				Assert.Same(units, subj);
				Assert.Same(owner, o);
				changes++;
			};

			// The event carries the units object and the owner that was passed, and the engine's
			// displayUnits is updated to match.
			units.SetUnits(owner, "mm");
			Assert.Equal(1, changes);
			Assert.Equal("mm", InsightReply("set displayUnits"));
			// In millimeters, 1 in gives 25.4, 1 in³ gives 16.387064 (shown as cm³), and 50.8 mm
			// converts back to 2 in.
			Assert.Equal(25.4, units.LengthToDisplayUnits(1.0), 6);
			Assert.Equal(16.387064, units.VolumeToDisplayUnits(1.0), 6);
			Assert.Equal(2.0, units.DisplayLengthToInches(50.8), 6);
			Assert.Equal("cm\u00b3", units.CubicVolumeUnits);
			Assert.Equal("millimeters", units.LocalizedUnits);

			// The same units again change nothing
			units.SetUnits(owner, "mm");
			Assert.Equal(1, changes);

			units.SetUnits(owner, "inches");
			Assert.Equal(2, changes);
			Assert.Equal("inches", InsightReply("set displayUnits"));
			// With inches, conversion is the identity: 1.5 stays 1.5, and the string overload
			// returns "3" unchanged.
			Assert.Equal(1.5, units.LengthToDisplayUnits(1.5), 6);
			Assert.Equal("3", units.DisplayLengthToInches("3"));
		}

		[Fact]
		public void CmbNameIsShortenedAndCleanedAndStlBraceIsReported()
		{
			StringBuilder name = new StringBuilder("my part{1}:v2*" + new string('x', 60) + ".cmb.gz");
			// The StringBuilder is changed in place: the extension is dropped, the space, braces,
			// colon and asterisk become underscores, and the 14 cleaned characters plus 49 x's
			// give 63, so the call reports TruncatedName.
			Assert.Equal(CmbFileNameValid.TruncatedName, ValidateFileName.GetValidName(name));
			Assert.Equal("my_part_1__v2_" + new string('x', 49), name.ToString());

			// A brace in an STL name is reported, while a space is accepted.
			Assert.Equal(CmbFileNameValid.InvalidCharacter, ValidateFileName.IsStlNameValid("bracket{2.stl"));
			Assert.Equal(CmbFileNameValid.NameOK, ValidateFileName.IsStlNameValid("bracket 2.stl"));
		}

		[Fact]
		public void PackCommentIsCutToTheLimitUnderThisProgramsHeader()
		{
			string header = RaldezaUtil.GetApplicationResources().GetString("PrinterPacking.FileWrittenBy");
			string note = new string('n', 600);

			// The text before "!!!!!" is replaced by this program's header, and the result is cut
			// to 499 UTF-8 bytes; with a 30-character header, 464 n's would remain.
			string result = cmbUtil.CmbCheckCommentSize("Other CAD!!!!!" + note);

			Assert.Equal(499, Encoding.UTF8.GetByteCount(result));
			Assert.Equal(header + "!!!!!" + note.Substring(0, 499 - header.Length - 5), result);
			string msg = null;
			StatusMsgType type = StatusMsgType.Info;
			RaldezaStatusBar.GetStatusText(ref msg, ref type);
			// The cut also posts the note-limit message to the status bar as a warning.
			Assert.Equal(RaldezaUtil.GetStringResources().GetString("cmbUtil.CMBNoteLimit"), msg);
			Assert.Equal(StatusMsgType.Warning, type);

			// A comment within the limit comes back unchanged, keeping its original header.
			Assert.Equal("Other CAD!!!!!short", cmbUtil.CmbCheckCommentSize("Other CAD!!!!!short"));
		}

		[Fact]
		public void ModelerStatusXmlAndModelerInfoRaiseTheirChangeEvents()
		{
			ModelerStatusData status = new ModelerStatusData();
			int statusDataChanges = 0;
			status.ModelerStatusDataChangeEvent += delegate(object subj, object owner) { statusDataChanges++; };
			using (FileStream xml = File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "commonnet", "status.xml")))
			{
				// Loading the XML raises the change event once, with two queue rows, the first
				// marked active.
				Assert.True(status.SetDataSetFromXMLStream(this, xml));
			}
			Assert.Equal(1, statusDataChanges);
			Assert.Equal("fox", status.DataSet.Tables["General"].Rows[0]["modelerType"]);
			DataTable queue = status.DataSet.Tables["QueueItem"];
			Assert.Equal(2, queue.Rows.Count);
			Assert.Equal("01:Active", queue.Rows[0]["warning"]);

			ModelerInfo info = new ModelerInfo();
			int typeChanges = 0;
			int stateChanges = 0;
			info.ModelerTypeChangeEvent += delegate(object subj, object owner) { typeChanges++; };
			info.ModelerStatusChangeEvent += delegate(object subj, object owner) { stateChanges++; };
			info.SetModelerType(this, "fox");
			info.SetModelerStatus(this, "Part Done");
			// Setting the same status a second time raises no second event, so each counter ends
			// at 1.
			info.SetModelerStatus(this, "Part Done");
			Assert.Equal(1, typeChanges);
			Assert.Equal(1, stateChanges);
			Assert.Equal(ModelerState.PartDone, info.ModelerState);
			Assert.Equal("Part done", info.ModelerStatusLocalized);

			// A status string the class does not know maps to UNKNOWN.
			info.SetModelerStatus(this, "no such state");
			Assert.Equal(ModelerState.UNKNOWN, info.ModelerState);
		}

		[Fact]
		public void StatusBarShowsTextByTypeAndProgress()
		{
			// The progress panel is the second panel of the StatusBar, which is the first control
			// of the RaldezaStatusBar.
			ProgressPanel progress = (ProgressPanel)((StatusBar)_statusBar.Controls[0]).Panels[1];
			// A start value of -2 tells apart the -1 that setting text reports through the
			// progress event.
			int lastPercent = -2;
			RaldezaStatusBar.ProgressMsgDelegate handler = delegate(int percentage, string msg) { lastPercent = percentage; };
			_statusBar.ProgressMsgEvent += handler;
			try
			{
				string msg = null;
				StatusMsgType type = StatusMsgType.Info;
				// STATUS_WARNING reads back as Warning, and SetStatusText raises the progress
				// event with -1.
				RaldezaStatusBar.SetStatusText("Printer busy", StatusMsgType.STATUS_WARNING);
				RaldezaStatusBar.GetStatusText(ref msg, ref type);
				Assert.Equal("Printer busy", msg);
				Assert.Equal(StatusMsgType.Warning, type);
				Assert.Equal(-1, lastPercent);

				// With no type given, the message is Info.
				RaldezaStatusBar.SetStatusText("Pack saved");
				RaldezaStatusBar.GetStatusText(ref msg, ref type);
				Assert.Equal("Pack saved", msg);
				Assert.Equal(StatusMsgType.Info, type);

				// One call moves both the progress event's percentage and the panel's position.
				RaldezaStatusBar.SetProgress(40, "Sending");
				Assert.Equal(40, lastPercent);
				Assert.Equal(40L, progress.ProgressPosition);
				RaldezaStatusBar.SetProgress(100, "Sending");
				Assert.Equal(100L, progress.ProgressPosition);
			}
			finally
			{
				_statusBar.ProgressMsgEvent -= handler;
				// The bar is shared by every test, so it is emptied here even if an assertion
				// failed.
				RaldezaStatusBar.ClearAll();
			}

			// The separator comes from the current culture, so these expectations hold under any
			// locale.
			string sep = CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
			Assert.Equal("2" + sep + "05", RaldezaUtil.LocalizeElapsedTime("2 hr 5 min"));
			// "45 min (30%)" becomes 0, the separator, 45, then two spaces before the percentage;
			// "3:7" pads the minutes to 07; layer text passes through unchanged.
			Assert.Equal("0" + sep + "45  (30%)", RaldezaUtil.LocalizeElapsedTime("45 min (30%)"));
			Assert.Equal("3" + sep + "07", RaldezaUtil.LocalizeTimeRemaining("3:7"));
			Assert.Equal("12 of 100 (12%)", RaldezaUtil.LocalizeLayerText("12 of 100 (12%)"));
		}

		[Fact]
		public void InsightModesFillAndSelectAnOptionList()
		{
			Hashtable modes = new Hashtable();
			// The table maps each engine value, such as sparseHigh, to its display text.
			InsightUtil.GetInsightModes("partInteriorStyle", modes, true);
			Assert.Equal(3, modes.Count);
			Assert.Equal("Sparse - high density", modes["sparseHigh"]);

			using (ComboBox combo = new ComboBox())
			{
				combo.DropDownStyle = ComboBoxStyle.DropDownList;
				// Hashtable order is not fixed, so the combo's item order varies, and the check
				// relies on selection by text rather than by position.
				foreach (object text in modes.Values)
				{
					combo.Items.Add(text);
				}
				InsightReply("setVar partInteriorStyle sparseLow");
				// The item selected is the display text of the engine's current value, sparseLow.
				InsightUtil.MapInsightModeValue("partInteriorStyle", combo, modes);
				Assert.Equal("Sparse - low density", combo.SelectedItem);
				InsightReply("setVar partInteriorStyle solid");	// the default back, for the tests that process
			}
		}

		[Fact]
		public void GridSettingsRoundTripAHiddenAndAMovedColumn()
		{
			ConfigDataGrid shown = NewGrid();
			ConfigDataGrid restored = NewGrid();
			GridColumnStylesCollection cols = shown.TableStyles[0].GridColumnStyles;
			DataGridColumnStyle owner = cols[1];
			// Removing and re-adding moves owner to the end, giving jobName, estimatedBuildTime,
			// owner.
			cols.Remove(owner);
			cols.Add(owner);
			// A width of 0 hides the Job column.
			cols[0].Width = 0;

			// The restored grid takes the order and widths of the shown grid: 0, 60, 80.
			restored.ApplySettings(shown.ExtractSettings());

			GridColumnStylesCollection result = restored.TableStyles[0].GridColumnStyles;
			Assert.Equal(new string[] { "jobName", "estimatedBuildTime", "owner" },
				new string[] { result[0].MappingName, result[1].MappingName, result[2].MappingName });
			Assert.Equal(new int[] { 0, 60, 80 }, new int[] { result[0].Width, result[1].Width, result[2].Width });
		}

		/// <summary>
		/// The table style maps QueueItem, the table name of the modeler status XML, with Job at
		/// 100, Owner at 80 and Estimate at 60.
		/// </summary>
		private static ConfigDataGrid NewGrid()
		{
			ConfigDataGrid grid = new ConfigDataGrid();
			DataGridTableStyle style = new DataGridTableStyle();
			style.MappingName = "QueueItem";
			style.GridColumnStyles.Add(NewColumn(new DataGridROTextColumn(), "Job", "jobName", 100));
			style.GridColumnStyles.Add(NewColumn(new DataGridROTextColumn(), "Owner", "owner", 80));
			style.GridColumnStyles.Add(NewColumn(new DataGridRODurationColumn(), "Estimate\n(H:MM)", "estimatedBuildTime", 60));
			grid.TableStyles.Add(style);
			return grid;
		}

		/// <summary>
		/// The same column is returned, filled in, so calls can be written inline in Add.
		/// </summary>
		private static DataGridColumnStyle NewColumn(DataGridColumnStyle col, string header, string mapping, int width)
		{
			col.HeaderText = header;
			col.MappingName = mapping;
			col.Width = width;
			return col;
		}
	}
}
