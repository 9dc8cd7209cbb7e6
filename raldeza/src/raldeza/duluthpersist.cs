using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Globalization;


namespace raldeza {
	// One-stop storage for any other forms visible
	class RaldezaFormPtr {
		/// <summary>
		/// Static and null until assigned, so code reading it before Form1 is stored must expect
		/// null.
		/// </summary>
		public static Form1 form1;
	}

	// Object to represent the persistent health of the app
	[Serializable]
		class Form1Settings {
		/// <summary>
		/// Binary serialization of a [Serializable] class stores these private fields by name and
		/// type. Renaming or retyping one changes which saved settings can be read back.
		/// </summary>
		string _displayUnits;
		Point _location;
		Size _windowSize;
		Size _docSize;
		FormWindowState _windowState;
		string[] _mruNames;
		bool _dynamicHelp;
		string _cmbSaveLocation; // add with MCC09
		string _cmbSaveDirectory; // add with MCC09
		bool _shadeToolpaths;	// RACK131
		bool _allowTClassDownload;
		bool _allowPMDAcroSharing;

		// constructor has sensible defaults
		public Form1Settings( ) {
			_displayUnits = "inches";
			_location = new Point( 0, 0 );
			// No recent-file list by default, so readers of MruNames must accept null as well as
			// an empty array.
			_mruNames = null;
			_dynamicHelp = true;
			_cmbSaveLocation = "STL"; // add with MCC09
			_cmbSaveDirectory = ""; // add with MCC09
			// compare with initial values in Form1. If these don't
			// match, the writing to persistence has these if'ed and
			// 'don't record the information.
			_windowSize = new Size( 724, 720 );	
			_docSize = new Size( 720, 600 );
			_windowState = FormWindowState.Normal;

			_shadeToolpaths = true;
			_allowTClassDownload = false;
			_allowPMDAcroSharing = false;
		}

		// properties
		public string DisplayUnits {
			get { return _displayUnits; }
			set { _displayUnits = value; }
		}

		public Point Location {
			get { return _location; }
			set { _location = value; }
		}

		public Size WindowSize {
			get { return _windowSize; }
			set { _windowSize = value; }
		}

		public Size DocSize {
			get { return _docSize; }
			set { _docSize = value; }
		}

		public FormWindowState WindowState {
			get { return _windowState; }
			set { _windowState = value; }
		}

		public string[] MruNames {
			get { return _mruNames; }
			set { _mruNames = value; }
		}

		public bool DynamicHelp {
			get { return _dynamicHelp; }
			set { _dynamicHelp = value; }
		}

		// add with MCC09
		public string CmbSaveLocation {
			get { return _cmbSaveLocation; }
			set { _cmbSaveLocation = value; }
		}
		public string CmbSaveDirectory {
			get { return _cmbSaveDirectory; }
			set { _cmbSaveDirectory = value; }
		}

		public bool ShadeToolpaths { // RACK131
			get { return _shadeToolpaths; }
			set { _shadeToolpaths = value; }
		}
		public bool AllowTClassDownload {
			get { return _allowTClassDownload; }
			set { _allowTClassDownload = value; }
		}
		public bool AllowPMDAcroSharing
		{
			get { return _allowPMDAcroSharing; }
			set { _allowPMDAcroSharing = value; }
		}
	}

	// this was moved here from Form1.cs
	class Form1Sizes {
		Point _windowLocation; // startup only location;
		Size _windowSize;	// startup only size
		Size _docSize;		// preview pane only matters
		int _maxContainerSize;
		FormWindowState _windowState;
		Size _rightSize;
		int _windowMargin;

		// accomodations for larger DPI settings on display;
		bool _b120DPI;
		Size _minSize120;
		Size _minSize96;
		Size _minSizeHelp120;
		Size _minSizeHelp96;
		Size _actualAutoScaleBase;
		static Size _Designer120DPI = new Size( 6, 15 );

		public Form1Sizes( ) {
			// nonAdjustable sizes
			_windowLocation = new Point( 0, 0 );
			_windowSize = new Size( 724, 720 );	// size startup
			_docSize = new Size( 720, 600 );

			// these sizes adjust to new settings
			_rightSize = new Size( 300, 720 );
			// With the startup sizes this is 724 - 4 - 720 = 0.
			_maxContainerSize = _windowSize.Width - 4 - _docSize.Width;

			_windowState = FormWindowState.Normal;

			_windowMargin = 8;	// like location of report box

			// this requires vigilance, since minimums are set automatically and in a 
			//  resolve scale change situation (0ther than 96 or 120dpi) will be 
			//  incongruous. Found some of this nearly randomly for many larger values
			//  of display scaling. In LKG. Please note availability of Program.AutoScaleBase.
			//  size as the static value _Designer120DPI can be used to prove the theory on
			//  and out of scale use in the app.
			_b120DPI = true;
			_minSize120 = new Size( 724, 720 );
			_minSizeHelp120 = new Size( 1024, 720 );
			_minSize96 = new Size( 670, 656 );
			_minSizeHelp96 = new Size( 945, 656 );
			_actualAutoScaleBase = new Size( 6, 15 );

		}

		// property constants
		public Point WindowLocation {
			get { return _windowLocation; }
			set { _windowLocation = value; }
		}

		public Size WindowSize {
			get { return _windowSize; }
			set { _windowSize = value; }
		}

		public Size DocSize {
			get { return _docSize; }
			set { _docSize = value; }
		}

		public Size RightSize {
			get { return _rightSize; }
			set { _rightSize = value; }
		}

		public int MaxContainerSize {
			get { return _maxContainerSize; }
			set { _maxContainerSize = value; }
		}
		public FormWindowState WindowState {
			get { return _windowState; }
			set { _windowState = value; }
		}

		// margin for top of document
		public int WindowMargin {
			get { return _windowMargin; }
			set { _windowMargin = value; }
		}

		// action properties
		public bool Is120DPI {
			get { return _b120DPI; }
			// Raising the minimums needs both this flag set true and an auto-scale base larger
			// than 6x15 in either dimension. Setting false only makes MinimumSize pick the 96 DPI
			// values. Raised 120 DPI minimums stay raised after that.
			set { 
				bool b120DPI = true;
				_b120DPI = value;
				if( value == b120DPI ) {
					if( _actualAutoScaleBase.Width > _Designer120DPI.Width ||
						_actualAutoScaleBase.Height > _Designer120DPI.Height ) {
						UpdateMinForLargeFont( );
					}
				}
			}
		}

		/// <summary>
		/// Runs the same check as Is120DPI, so the two setters can be called in either order. Since
		/// _b120DPI starts true, setting only this one is enough to raise the minimums.
		/// </summary>
		public Size ActualAutoScaleBase {
			set { 
				bool b120DPI = true;
				_actualAutoScaleBase = value;
				if( _b120DPI == b120DPI ) {
					if( value.Width > _Designer120DPI.Width ||
						value.Height > _Designer120DPI.Height ) {
						UpdateMinForLargeFont( );
					}
				}
			}
		}

		/// <summary>
		/// Chooses the 120 DPI or 96 DPI pair by the Is120DPI flag alone. The auto-scale base
		/// affects only the 120 DPI values, through UpdateMinForLargeFont.
		/// </summary>
		public Size MinimumSize {
			get {
				if( _b120DPI ) {
					return _minSize120;
				} else {
					return _minSize96;
				}
			}
		}

		public Size MinimumSizeHelp {
			get {
				if( _b120DPI ) {
					return _minSizeHelp120;
				} else {
					return _minSizeHelp96;
				}
			}
		}

		/// <summary>
		/// Starts from the current 120 DPI minimums and only ever writes the fixed values 820, 864
		/// and 1280, so calling it again gives the same result. The 96 DPI minimums are never
		/// changed here.
		/// </summary>
		void UpdateMinForLargeFont( ) {

			// here raise the minimum height and width
			// for larger font settings
			Size minimumSize = _minSize120;
			Size minimumSizeHelp = _minSizeHelp120;
			// Example: an auto-scale base of 7x15 is wider than 6x15 but no taller, so MinimumSize
			// becomes 864x720 and MinimumSizeHelp becomes 1280x720.
			if( _b120DPI ) {
				if( _actualAutoScaleBase.Height > _Designer120DPI.Height ) {
					minimumSize.Height = 820;
					minimumSizeHelp.Height = 820;
				}
				if( _actualAutoScaleBase.Width > _Designer120DPI.Width ) {
					minimumSize.Width = 864;
					minimumSizeHelp.Width = 1280;
				}
				_minSize120 = minimumSize;
				_minSizeHelp120 = minimumSizeHelp;
			}
		}
	}					
	
	/// <summary>
	/// Sequential layout with Unicode strings: the field order, types and array lengths here must
	/// match the native structure this is marshalled with. Reordering, adding or removing a field
	/// shifts every field after it.
	/// </summary>
	[StructLayout( LayoutKind.Sequential, CharSet=CharSet.Unicode )]
	struct StlReportInfo {
		[MarshalAs( UnmanagedType.LPWStr )]
		public string stlPath;
		[MarshalAs( UnmanagedType.LPWStr )]
		public string stlComment;
		public int fileFacetCount;
		public int facetCount;
		public int uniqueEdges;
		public int uniqueVertices;
		public int freeEdges;
		public int flipNormals;
		public int useNormals;
		public int curveBadFacet;
		public int curveBadFacetOrient;
		public int openCurves;
		public int selfIntersectCurves;
		public int smallCurves;
		public int autoClose;
		public int mergedCurves;
		public float memorySize;
		/// <summary>
		/// ByValArray with SizeConst 3 means exactly three doubles are copied in place. An array of
		/// another length will not fit that slot.
		/// </summary>
		[MarshalAs( UnmanagedType.ByValArray, SizeConst=3 )]
		public double[] stlSize;
		[MarshalAs( UnmanagedType.ByValArray, SizeConst=3 )]
		public double[] baseStlSize;

		/// <summary>
		/// stlSize and baseStlSize must each hold at least three elements before this is called. In
		/// a default-constructed struct both are null, and indexing them throws.
		/// </summary>
		public void PrintDebug( ) {
			Debug.WriteLine( "StlReportInfo::PrintDebug Function" );
			Debug.WriteLine( string.Format( "stlPath = {0}", stlPath ) );
			Debug.WriteLine( string.Format( "stlComment = {0}", stlComment ) );
			Debug.WriteLine( string.Format( "fileFacetCount = {0}", Convert.ToString( fileFacetCount, CultureInfo.InvariantCulture ) ) );
			Debug.WriteLine( string.Format( "facet count = {0}", Convert.ToString( facetCount, CultureInfo.InvariantCulture ) ) );
			Debug.WriteLine( string.Format( "unique edge count = {0}", Convert.ToString( uniqueEdges, CultureInfo.InvariantCulture ) ) );
			Debug.WriteLine( string.Format( "unique vertex count = {0}", Convert.ToString( uniqueVertices, CultureInfo.InvariantCulture ) ) );
			Debug.WriteLine( string.Format( "free edges = {0}", Convert.ToString( freeEdges, CultureInfo.InvariantCulture ) ) );
			Debug.WriteLine( string.Format( "flipped normals = {0}", Convert.ToString( flipNormals, CultureInfo.InvariantCulture ) ) );
			Debug.WriteLine( string.Format( "use normals = {0}", Convert.ToString( useNormals, CultureInfo.InvariantCulture ) ) );
			Debug.WriteLine( string.Format( "bad facet count = {0}", Convert.ToString( curveBadFacet, CultureInfo.InvariantCulture ) ) );
			Debug.WriteLine( string.Format( "very bad facet count = {0}", Convert.ToString( curveBadFacetOrient, CultureInfo.InvariantCulture ) ) );
			Debug.WriteLine( string.Format( "open curves = {0}", Convert.ToString( openCurves, CultureInfo.InvariantCulture ) ) );
			Debug.WriteLine( string.Format( "self intersecting curves = {0}", Convert.ToString( selfIntersectCurves, CultureInfo.InvariantCulture ) ) );
			Debug.WriteLine( string.Format( "small curves = {0}", Convert.ToString( smallCurves, CultureInfo.InvariantCulture ) ) );
			Debug.WriteLine( string.Format( "auto closed curves = {0}", Convert.ToString( autoClose, CultureInfo.InvariantCulture ) ) );
			Debug.WriteLine( string.Format( "merged curves = {0}", Convert.ToString( mergedCurves, CultureInfo.InvariantCulture ) ) );
			Debug.WriteLine( string.Format( "memory size = {0} KB", Convert.ToString( memorySize, CultureInfo.InvariantCulture ) ) );
			Debug.WriteLine( string.Format( "stl size = ({0}, {1}, {2})", Convert.ToString( stlSize[0], CultureInfo.InvariantCulture ), Convert.ToString( stlSize[1], CultureInfo.InvariantCulture ), Convert.ToString( stlSize[2], CultureInfo.InvariantCulture ) ) );
			Debug.WriteLine( string.Format( "base stl size = ({0}, {1}, {2})", Convert.ToString( baseStlSize[0], CultureInfo.InvariantCulture ), Convert.ToString( baseStlSize[1], CultureInfo.InvariantCulture ), Convert.ToString( baseStlSize[2], CultureInfo.InvariantCulture ) ) );
		}
	}
}
