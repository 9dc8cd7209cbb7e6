/*
 * Slices a small block STL into CMB files through the native command interface, then checks how
 * the pack code reads, places, rotates and merges those files. Each test starts from reset printer
 * options and a new temporary folder. It also gets one pack object set up for a single printer,
 * given dimensions of 10, 10, 0.25 and 0.25, with restricted packing. ProcessBlock saves and
 * restores the printer type and slice height around each processing run, so one call's settings do
 * not carry into the next. PackTwoBlocksTurnSecond builds the two-part state that the rotation and
 * save tests start from.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Text;
using commonnet;
using PackMethods;
using Xunit;

namespace Tests
{
	// PackMethods' CMB reader and pack logic on CMBs made by the engine stand-in's Process STL.
	public class PackMethodsTests : IDisposable
	{
		/// <summary>
		/// Native entry point that runs a text command and writes its reply into the caller's
		/// buffer; both are wide strings.
		/// </summary>
		[DllImport("insight.dll", EntryPoint = "doInsightCmd", CallingConvention = CallingConvention.Cdecl)]
		private static extern void doInsightCmd([MarshalAs(UnmanagedType.LPWStr)] string cmd, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder result, int length);

		private readonly string _dir;
		private readonly PackMethod _pm;

		public PackMethodsTests()
		{
			// the entry assembly whose version PackMethods compares with a CMB's (made by RaldezaTests' class constructor)
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(RaldezaTests).TypeHandle);
			// Resets the printer options, which other tests may have changed, before this setup
			// runs.
			PrinterOptionsTests.ResetOptions();
			_dir = Path.Combine(Path.GetTempPath(), "pack009-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(_dir);
			ModelerInfo modeler = new ModelerInfo();
			modeler.SetModelerName(this, "printer01");
			modeler.SetModelerIP(this, "127.0.0.1");
			modeler.SetModelerType(this, "sst1230");
			_pm = new PackMethod();
			_pm.ImportSubjects(new ArrayList(new object[] { modeler }));
			// xUnit builds a new instance for each test, so tests that shrink these dimensions
			// later only affect themselves.
			_pm.printerDimensions(10.0, 10.0, 0.25, 0.25);
			_pm.UnrestrictedPack = false;
		}

		public void Dispose()
		{
			_pm.Dispose();
			Directory.Delete(_dir, true);
		}

		private static string Insight(string cmd)
		{
			// The buffer's capacity is passed as the length, so a reply is limited to 512
			// characters.
			StringBuilder result = new StringBuilder(512);
			doInsightCmd(cmd, result, result.Capacity);
			return result.ToString();
		}

		// Process STL of the 2 x 1 x 0.5 in block for a printer type and slice height, as ButtonPanel runs it.
		private string ProcessBlock(string name, string modelerType, string sliceHeight)
		{
			// A Tcl set with one argument returns the current value; both values are kept so they
			// can be put back at the end.
			string saved = Insight("set ::modelerType") + " " + Insight("set ::sliceHeight");
			string cmb = Path.Combine(_dir, name + ".cmb");
			string stl = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "PackMethods", "block.stl");
			Insight("set ::stlUnits inches");
			// An empty reply means the command succeeded; any other reply fails the test and shows
			// the message.
			Assert.Equal("", Insight("openSTL {" + stl + "}"));
			Insight("set ::modelerType " + modelerType);
			Insight("set ::sliceHeight " + sliceHeight);
			Assert.Equal("", Insight("processSTL {" + cmb + "}"));
			// lassign splits the saved pair back into the two variables, restoring the settings
			// for later calls.
			Insight("lassign {" + saved + "} ::modelerType ::sliceHeight");
			return cmb;
		}

		// two blocks packed, the second turned a quarter (overlaps allowed, as PrinterPacking rotates)
		private void PackTwoBlocksTurnSecond()
		{
			string cmb = ProcessBlock("block", "sst1230", "0.010");
			_pm.AddModelToPack(cmb, cmb, 1);
			_pm.AddModelToPack(cmb, cmb, 2);
			// Overlaps are allowed before the turn, so the rotated part is not refused for
			// touching the other one.
			_pm.UnrestrictedPack = true;
			Assert.True(_pm.doRotateModel("2", 90.0));
		}

		private static void AssertApart(double[,] a, double[,] b)
		{
			// True when the boxes are at least 0.25 apart on X or Y; row 0 is the min corner and
			// row 1 the max. For example, a box ending at x=2 and another starting at x=2.25 pass.
			Assert.True(a[1, 0] + 0.25 <= b[0, 0] || b[1, 0] + 0.25 <= a[0, 0] || a[1, 1] + 0.25 <= b[0, 1] || b[1, 1] + 0.25 <= a[0, 1]);
		}

		[Fact]
		public void CmbInfoReadsProcessedCmbAndItsGzip()
		{
			string cmb = ProcessBlock("block", "sst1230", "0.013");
			string gz = cmb + ".gz";
			using (FileStream input = File.OpenRead(cmb))
			using (GZipStream output = new GZipStream(File.Create(gz), CompressionMode.Compress))
			{
				input.CopyTo(output);
			}
			foreach (string path in new string[] { cmb, gz })
			{
				// Passing true reads the contour list, which stays empty when false, as checked
				// after the loop; 7 becomes the part ID.
				CmbInfo info = new CmbInfo(path, true, 7);
				Assert.Equal(7, info.partID);
				Assert.Equal("sst1230", info.machineType.ToString());
				Assert.Equal(0.013, info.sliceHeight, 5);
				Assert.Equal("ABS", info.partMaterial.ToString());
				Assert.Equal("SR10", info.supportMaterial.ToString());
				Assert.Equal("T16", info.partTip.ToString());
				Assert.Equal(1.0, info.partVolume, 4);
				Assert.Equal(39, info.numLayers);
				// The range is 3600 + 39 * 10 = 3990, with one second of slack below it.
				Assert.InRange(info.timeEstimate, 3600 + 39 * 10 - 1, 3600 + 39 * 10);
				Assert.StartsWith("CatalystEX!!!!!", info.comment.ToString());
				Assert.Equal(new double[,] { { 0, 0, 0 }, { 2, 1, 0.5 } }, info.boundingBox);
				Assert.Equal(new double[,] { { 0, 0, 0 }, { 2, 1, 0.5 } }, info.footprintBbox);
				Assert.Single(info.contourList);
				Assert.Equal(4, info.contourList[0].Length);
				Assert.Equal(2f, info.contourList[0][2].X);
			}
			Assert.Empty(new CmbInfo(cmb, false, -1).contourList);
		}

		[Fact]
		public void AddModelToGridPlacesPartsApartAndRefusesMismatches()
		{
			string cmb = ProcessBlock("block", "sst1230", "0.010");
			// Both copies of the block are placed; the next lines check that they are apart,
			// inside the envelope and not overlapping.
			Assert.Equal(PackErrorCode.Success, _pm.AddModelToPack(cmb, cmb, 1).PackStatus);
			Assert.Equal(PackErrorCode.Success, _pm.AddModelToPack(cmb, cmb, 2).PackStatus);
			Assert.Equal(2, _pm.PartCount());
			AssertApart(_pm.BBoxAt(0), _pm.BBoxAt(1));
			Assert.Equal(PackErrorCode.Success, _pm.envelopeCheck(_pm.BBoxAt(1)));
			Assert.Equal(-1, _pm.partsOverlap());
			Assert.Equal(2.0, _pm.CumulativePartVolume, 4);

			// A CMB made for another printer type is refused, and the result reports the type it
			// actually holds.
			PackCompatInfo type = _pm.AddModelToPack(ProcessBlock("titan", "fox", "0.010"), "titan.cmb", 3);
			Assert.Equal(PackErrorCode.IncompatibleModeler, type.PackStatus);
			Assert.Equal("fox", type.CMBActual);
			PackCompatInfo slice = _pm.AddModelToPack(ProcessBlock("fine", "sst1230", "0.013"), "fine.cmb", 4);
			Assert.Equal(PackErrorCode.IncompatibleLayerResolution, slice.PackStatus);
			// Refused parts are not added, so the count stays at 2.
			Assert.Equal(2, _pm.PartCount());

			// no room left: the part is refused, unless overlapping is allowed
			_pm.printerDimensions(1.5, 2.0, 0.25, 0.25);
			// Under the smaller dimensions, one part is removed and the job repacked before
			// another copy is tried.
			_pm.RemovePart("2");
			_pm.autoPackJob();
			Assert.Equal(PackErrorCode.PartDoesNotFit, _pm.AddModelToPack(cmb, cmb, 5).PackStatus);
			_pm.UnrestrictedPack = true;
			Assert.Equal(PackErrorCode.Success, _pm.AddModelToPack(cmb, cmb, 5).PackStatus);
			// Once overlap is allowed the new part is placed, and partsOverlap no longer returns
			// the -1 it gave for separate parts.
			Assert.Equal(1, _pm.partsOverlap());
		}

		[Fact]
		public void RotateTurnsAPartAndRepackSeparatesParts()
		{
			PackTwoBlocksTurnSecond();
			double[,] turned = _pm.BBoxAt(1);
			// After a 90 degree turn, the 2 by 1 footprint becomes 1 by 2.
			Assert.Equal(1.0, turned[1, 0] - turned[0, 0], 4);
			Assert.Equal(2.0, turned[1, 1] - turned[0, 1], 4);
			Assert.Equal(1.0, _pm.rotatedContourListAt(1)[0][1].X, 4);
			// A part ID that is not in the pack is refused.
			Assert.False(_pm.doRotateModel("9", 90.0));

			// a part dragged onto the other one; repack puts them apart again
			_pm.SetBBoxAt(1, _pm.BBoxAt(0));
			// Part 2's box was just set equal to part 1's, so the two overlap exactly before the
			// repack.
			Assert.True(_pm.autoPackJob());
			AssertApart(_pm.BBoxAt(0), _pm.BBoxAt(1));
			Assert.Equal(-1, _pm.partsOverlap());

			// a part too big for the envelope turned: refused, left as it was
			_pm.printerDimensions(1.5, 10.0, 0.25, 0.25);
			// The turn is refused under the smaller dimensions, and the X extent staying at 2
			// shows the part was left unturned.
			Assert.False(_pm.doRotateModel("1", 90.0));
			Assert.Equal(2.0, _pm.BBoxAt(0)[1, 0] - _pm.BBoxAt(0)[0, 0], 4);
		}

		[Fact]
		public void SavePackFileMergesPartsIntoOneCmb()
		{
			PackTwoBlocksTurnSecond();
			string job = Path.Combine(_dir, "pack.cmb.gz");
			// Saves both parts into one gzip CMB with the given comment.
			Assert.True(_pm.savePackFile(job, "CatalystEX!!!!!tester"));

			CmbInfo merged = new CmbInfo(job, true, -1);
			Assert.Equal("CatalystEX!!!!!tester", merged.comment.ToString());
			Assert.Equal(2.0, merged.partVolume, 4);
			Assert.Equal(2.0, _pm.CumulativePartVolume, 4);
			Assert.Equal(2, merged.contourList.Count);
			for (int i = 0; i < 2; i++)
			{
				double[,] part = _pm.BBoxAt(i);
				// The merged bounds must enclose every part's box on X and Y, within 1e-4.
				Assert.True(merged.boundingBox[0, 0] <= part[0, 0] + 1e-4 && merged.boundingBox[1, 0] >= part[1, 0] - 1e-4);
				Assert.True(merged.boundingBox[0, 1] <= part[0, 1] + 1e-4 && merged.boundingBox[1, 1] >= part[1, 1] - 1e-4);
			}
			Assert.Equal(PackErrorCode.Success, _pm.envelopeCheck(merged).PackStatus);

			// a comment with quotes and brackets is kept as typed
			string quoted = Path.Combine(_dir, "quoted.cmb.gz");
			// Checks that a comment with a quote and brackets is read back unchanged.
			Assert.True(_pm.savePackFile(quoted, "CatalystEX!!!!!6\" gear [rev B]"));
			Assert.Equal("CatalystEX!!!!!6\" gear [rev B]", new CmbInfo(quoted, true, -1).comment.ToString());
		}
	}
}
