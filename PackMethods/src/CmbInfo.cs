/*
 * Holds one model's build-file metadata and its 2D footprint contours, along with per-model
 * packing state such as rotated and scratch contour lists, node location, rotation angle, contour
 * shift and overlap flag. The path constructor reads a binary CMB file, gunzipping it first when
 * it starts with the gzip magic bytes, and fills the metadata fields in the file's fixed order.
 * The copy constructor gives each copy its own builders, arrays and point arrays. Every
 * constructor leaves all reference fields non-null, which ToString relies on.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.IO.Compression;
using ModelServerTypes;
using System.Drawing;
namespace PackMethods
{
	public class CmbInfo
	{
		public string fullPath;
		public string originalPath;
        public StringBuilder packString;
        public StringBuilder comment;
        public StringBuilder machineType;
        public StringBuilder partMaterial;
        public StringBuilder partTip;
        public StringBuilder supportMaterial;
        public StringBuilder supportTip;
        public StringBuilder buildVersion;
        public StringBuilder buildMode;
        public double sliceHeight;
        public int majorVersion, minorVersion;
        public double timeEstimate;
        public double partVolume;
        public double supportVolume;
        public int numLayers;
        /// <summary>
        /// Row 0 is the low corner and row 1 the high corner, with columns x, y and z, matching the
        /// labels ToString prints.
        /// </summary>
        public double [,] boundingBox;
        /// <summary>
        /// Same layout as boundingBox; only its x and y entries are recomputed from contours, and
        /// row z always keeps the boundingBox values.
        /// </summary>
        public double[,] footprintBbox;
        /// <summary>
        /// Points as read from the file, relative to the boundingBox low corner; the file
        /// constructor does not add that offset here.
        /// </summary>
        public List<PointF[]> contourList;

        // Contours to be packed
        public List<PointF[]> rotatedContourList;
        // Scratch pad for intermediate calculations
        public List<PointF[]> scratchContourList;
        public int modelNumber;
        public PointF nodeLocation;
        public double rotateAngle;
        public PointF shiftContours;
        public bool overlap;

        public int partID;

        /// <summary>
        /// mc and every builder, array and list it holds must be non-null, because each is
        /// dereferenced without a check. The contour lists get new PointF arrays, so editing a
        /// copy's points leaves mc untouched.
        /// </summary>
        public CmbInfo(CmbInfo mc)
        {
			// Deep copy Constructor - This is clumsy but I think it is 
			// best to do it this way to duplicate everything in the 
			// passed CmbInfo object.

            fullPath = "null";
            originalPath = "null";
            packString = new StringBuilder(200);
            comment = new StringBuilder(500);
            machineType = new StringBuilder(100);
            partMaterial = new StringBuilder(100);
            partTip = new StringBuilder(100);
            supportMaterial = new StringBuilder(100);
            supportTip = new StringBuilder(100);
            buildVersion = new StringBuilder(100);
            buildMode = new StringBuilder(100);

            fullPath = string.Copy(mc.fullPath);
            originalPath = string.Copy(mc.originalPath);
            // Appending a StringBuilder copies its current text, so the two objects do not share
            // builders.
            packString.Append(mc.packString);
            comment.Append(mc.comment);
            machineType.Append(mc.machineType);
            partMaterial.Append(mc.partMaterial);
            partTip.Append(mc.partTip);
            supportMaterial.Append(mc.supportMaterial);
            supportTip.Append(mc.supportTip);
            buildVersion.Append(mc.buildVersion);
            buildMode.Append(mc.buildMode);
			sliceHeight = mc.sliceHeight;
			majorVersion = mc.majorVersion;			
			minorVersion = mc.minorVersion;
			timeEstimate = mc.timeEstimate;
            partVolume = mc.partVolume;
            supportVolume = mc.supportVolume;
			numLayers = mc.numLayers;
            // Copied element by element into a new array, so changing either bounding box later
            // does not affect the other.
            boundingBox = new double[2,3];
            boundingBox[0, 0] = mc.boundingBox[0, 0];
            boundingBox[0, 1] = mc.boundingBox[0, 1];
            boundingBox[0, 2] = mc.boundingBox[0, 2];
            boundingBox[1, 0] = mc.boundingBox[1, 0];
            boundingBox[1, 1] = mc.boundingBox[1, 1];
            boundingBox[1, 2] = mc.boundingBox[1, 2];
            footprintBbox = new double[2, 3];
            footprintBbox[0, 0] = mc.footprintBbox[0, 0];
            footprintBbox[0, 1] = mc.footprintBbox[0, 1];
            footprintBbox[0, 2] = mc.footprintBbox[0, 2];
            footprintBbox[1, 0] = mc.footprintBbox[1, 0];
            footprintBbox[1, 1] = mc.footprintBbox[1, 1];
            footprintBbox[1, 2] = mc.footprintBbox[1, 2];
			contourList = new List<PointF[]>();
			for (int i=0; i< mc.contourList.Count; i++) 
			{
				PointF [] pf = new PointF[mc.contourList[i].Length];
				for (int j=0; j<pf.Length; j++) 
				{
					pf[j].X = mc.contourList[i][j].X;
					pf[j].Y = mc.contourList[i][j].Y;
				}
				contourList.Add(pf);
			}
			rotatedContourList = new List<PointF[]>();
			for (int i=0; i<mc.rotatedContourList.Count; i++) 
			{
				PointF [] pf = new PointF[mc.rotatedContourList[i].Length];
				for(int j=0; j<pf.Length; j++) 
				{
					pf[j].X = mc.rotatedContourList[i][j].X;
					pf[j].Y = mc.rotatedContourList[i][j].Y;
				}
				rotatedContourList.Add(pf);
			}
			scratchContourList = new List<PointF[]>();
			for(int i=0;i<mc.scratchContourList.Count;i++) 
			{
				PointF [] pf = new PointF[mc.scratchContourList[i].Length];
				for(int j=0;j<pf.Length;j++) 
				{
					pf[j].X = mc.scratchContourList[i][j].X;
					pf[j].Y = mc.scratchContourList[i][j].Y;
				}
				scratchContourList.Add(pf);
			}
			modelNumber = mc.modelNumber;
			nodeLocation.X = mc.nodeLocation.X;
			nodeLocation.Y = mc.nodeLocation.Y;
			rotateAngle = mc.rotateAngle;
			shiftContours.X = mc.shiftContours.X;
			shiftContours.Y = mc.shiftContours.Y;
			overlap = mc.overlap;
			partID = mc.partID;
		}

		/// <summary>
		/// Gives an empty model: zero numbers, empty builders and lists, and the text "null" (not a
		/// null reference) for both paths.
		/// </summary>
		public CmbInfo ()
		{
			// Default Constructor
            initMembers();
		}

		// Reads the CMB (or gzipped CMB) at path: the header, and the footprint contours
		// when loadContours is true (layout: stubs/engine/insight_stl.tcl processSTL).
		public CmbInfo(string path, bool loadContours, int id)
		{
			// Runs first so the builders and arrays exist before the parsing below appends to or
			// indexes them.
			initMembers();
			fullPath = path;
			originalPath = path;
			partID = id;
			byte[] data = File.ReadAllBytes(path);
			// Checks the two gzip magic bytes; any other file is parsed as raw CMB bytes, and the
			// whole decompressed stream is held in memory.
			if (data.Length > 1 && data[0] == 0x1f && data[1] == 0x8b)
			{
				using (GZipStream gz = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
				using (MemoryStream plain = new MemoryStream())
				{
					gz.CopyTo(plain);
					data = plain.ToArray();
				}
			}
			BinaryReader r = new BinaryReader(new MemoryStream(data));
			// The first four bytes are ASCII version text split on spaces; for example "1 2 "
			// gives major 1 and minor 2. Fewer than two tokens throws IndexOutOfRangeException,
			// and a non-numeric token throws FormatException.
			string[] version = Encoding.ASCII.GetString(r.ReadBytes(4)).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			majorVersion = int.Parse(version[0]);
			minorVersion = int.Parse(version[1]);
			r.ReadBytes(4);
			// Each value is stored as a 4-byte float and widened to double.
			sliceHeight = r.ReadSingle();
			partVolume = r.ReadSingle();
			supportVolume = r.ReadSingle();
			partMaterial.Append(readString(r));
			supportMaterial.Append(readString(r));
			for (int i = 0; i < 6; i++)
			{
				// i / 3 picks the row and i % 3 the column, so i = 0 to 2 fill the low corner and
				// i = 3 to 5 the high corner; for example i = 4 goes to [1, 1].
				boundingBox[i / 3, i % 3] = r.ReadSingle();
			}
			r.ReadBytes(12 * 4);
			numLayers = r.ReadInt32();
			r.ReadInt32();	// layer index offset
			comment.Append(readString(r));
			int names = r.ReadInt32();
			for (int i = 0; i < names; i++)
			{
				// Wraps each name in braces, separated by single spaces; names "a" and "b" give
				// "{a} {b}", and a count of zero leaves packString empty.
				packString.AppendFormat(i == 0 ? "{{{0}}}" : " {{{0}}}", readString(r));
			}
			buildVersion.Append(readString(r));
			machineType.Append(readString(r));
			partTip.Append(readString(r));
			supportTip.Append(readString(r));
			// Read as a 32-bit integer and stored in a double.
			timeEstimate = r.ReadInt32();
			// Starts as a copy of the full bounding box, so without loaded contours the footprint
			// equals boundingBox.
			footprintBbox = (double[,])boundingBox.Clone();
			// && stops evaluation early, so when loadContours is false the marker byte is not read
			// at all, and any byte other than 0x10 skips contour loading.
			if (loadContours && r.ReadByte() == 0x10)
			{
				// opcode payload sizes, then 0x11 nContours, each 0x11 nPts and nPts x (0x12, x, y) from the bbox min
				r.ReadBytes(r.ReadInt32() * 8);
				r.ReadByte();
				int contours = r.ReadInt32();
				if (contours > 0)
				{
					// Sentinels so the first point's Min and Max replace them; if every contour
					// has zero points, the x and y extents keep these sentinel values.
					footprintBbox[0, 0] = footprintBbox[0, 1] = double.MaxValue;
					footprintBbox[1, 0] = footprintBbox[1, 1] = double.MinValue;
				}
				for (int i = 0; i < contours; i++)
				{
					// Each contour and each point is preceded by a one-byte opcode that is read
					// and discarded.
					r.ReadByte();
					PointF[] pts = new PointF[r.ReadInt32()];
					for (int j = 0; j < pts.Length; j++)
					{
						r.ReadByte();
						pts[j].X = r.ReadSingle();
						pts[j].Y = r.ReadSingle();
					}
					contourList.Add(pts);
					for (int j = 0; j < pts.Length; j++)
					{
						// Adds the low corner to turn relative points into absolute ones; for
						// example with low x = 10 and point x = 2.5, the footprint x extent takes
						// in 12.5.
						footprintBbox[0, 0] = Math.Min(footprintBbox[0, 0], boundingBox[0, 0] + pts[j].X);
						footprintBbox[0, 1] = Math.Min(footprintBbox[0, 1], boundingBox[0, 1] + pts[j].Y);
						footprintBbox[1, 0] = Math.Max(footprintBbox[1, 0], boundingBox[0, 0] + pts[j].X);
						footprintBbox[1, 1] = Math.Max(footprintBbox[1, 1], boundingBox[0, 1] + pts[j].Y);
					}
				}
			}
		}

		/// <summary>
		/// Reads a little-endian 32-bit byte count and then decodes that many bytes as UTF-8. A
		/// negative count makes ReadBytes throw, and near the end of the stream fewer bytes may
		/// come back.
		/// </summary>
		private static string readString(BinaryReader r)
		{
			return Encoding.UTF8.GetString(r.ReadBytes(r.ReadInt32()));
		}

		/// <summary>
		/// Dumps every field on its own line, with numbers in the current culture's format. It
		/// prints the original and rotated contours point by point but not scratchContourList.
		/// </summary>
		public override string ToString()
		{
			StringWriter str = new StringWriter();

			str.WriteLine("fullPath = {0}",fullPath);
			str.WriteLine("originalPath = {0}", originalPath);
			str.WriteLine("packString = {0}",packString.ToString());
			str.WriteLine("comment = {0}",comment.ToString());
			str.WriteLine("machineType = {0}",machineType.ToString());
			str.WriteLine("partMaterial = {0}",partMaterial.ToString());
			str.WriteLine("partTip = {0}",partTip.ToString());
			str.WriteLine("supportMaterial = {0}",supportMaterial.ToString());
			str.WriteLine("supportTip = {0}",supportTip.ToString());
            str.WriteLine("buildVersion = {0}", buildVersion.ToString());
            str.WriteLine("buildMode = {0}", buildMode.ToString());
			str.WriteLine("sliceHeight = {0}",sliceHeight);
			str.WriteLine("majorVersion = {0}",majorVersion);
			str.WriteLine("minorVersion = {0}",minorVersion);
			str.WriteLine("timeEstimate = {0}",timeEstimate);
			str.WriteLine("partVolume = {0}",partVolume);
			str.WriteLine("supportVolume = {0}",supportVolume);
			str.WriteLine("numLayers = {0}",numLayers);
			str.WriteLine("cmb bbox low = ({0}, {1}, {2})",boundingBox[0,0],boundingBox[0,1],boundingBox[0,2]);
			str.WriteLine("cmb bbox high = ({0}, {1}, {2})",boundingBox[1,0],boundingBox[1,1],boundingBox[1,2]);
			str.WriteLine("fp bbox low = ({0}, {1}, {2})",footprintBbox[0,0],footprintBbox[0,1],footprintBbox[0,2]);
			str.WriteLine("fp bbox high = ({0}, {1}, {2})",footprintBbox[1,0],footprintBbox[1,1],footprintBbox[1,2]);
			str.WriteLine("modelNumber = {0}",modelNumber);
			str.WriteLine("partID = {0}",partID);
			for (int i = 0;i < contourList.Count;i++) 
			{
				PointF [] pf = contourList[i];
				str.WriteLine("Contour {0}",i);
				for(int j=0;j<pf.Length;j++) 
				{
					str.WriteLine("Pt[{0}] = {1}, {2}",j,pf[j].X,pf[j].Y);
				}
			}
			for (int i=0;i<rotatedContourList.Count;i++) 
			{
				PointF [] pf = rotatedContourList[i];
				str.WriteLine("Rotated Contour {0}",i);
				for(int j=0;j<pf.Length;j++) 
				{
					str.WriteLine("Pt[{0}] = {1}, {2}",j,pf[j].X,pf[j].Y);
				}
			}
			str.WriteLine("nodeLocation = {0}, {1}",nodeLocation.X,nodeLocation.Y);
			str.WriteLine("rotateAngle = {0}",rotateAngle);
			str.WriteLine("shiftContours = {0}, {1}",shiftContours.X,shiftContours.Y);
			str.WriteLine("overlap = {0}", overlap);

			return str.ToString();
		}

        /// <summary>
        /// Shared reset used by the default and path constructors. Each builder gets a fresh
        /// capacity (200 for packString, 500 for comment, 100 for the rest), and each list and 2 by
        /// 3 array is new and empty or zeroed.
        /// </summary>
        private void initMembers()
        {
            fullPath = "null";
            originalPath = "null";
            packString = new StringBuilder(200);
            comment = new StringBuilder(500);
            machineType = new StringBuilder(100);
            partMaterial = new StringBuilder(100);
            partTip = new StringBuilder(100);
            supportMaterial = new StringBuilder(100);
            supportTip = new StringBuilder(100);
            buildVersion = new StringBuilder(100);
            buildMode = new StringBuilder(100);
            sliceHeight = 0.0f;
            majorVersion = 0;
            minorVersion = 0;
            timeEstimate = 0.0f;
            partVolume = 0.0f;
            supportVolume = 0.0f;
            numLayers = 0;
            boundingBox = new double[2, 3];
            footprintBbox = new double[2, 3];
            contourList = new List<PointF[]>();
            rotatedContourList = new List<PointF[]>();
            scratchContourList = new List<PointF[]>();
            modelNumber = 0;
            nodeLocation.X = 0.0f;
            nodeLocation.Y = 0.0f;
            rotateAngle = 0.0f;
            shiftContours.X = 0.0f;
            shiftContours.Y = 0.0f;
            overlap = false;
            partID = 0;
        }

	}
}
