/*
 * Records the settings and measurements of one part and carries them through .NET serialization:
 * source paths, printer and fill choices, size and scale, material volumes, layer resolution and
 * estimated build time. A new object numbers itself from a static counter and formats the running
 * application's version. A deserialized object instead takes its values from the keyed entries
 * that GetObjectData writes, so the keys in both must stay paired. PrintDebug sends the fields to
 * debug output, and DumpDataForPUD turns them, with the three internal strings, into one
 * pipe-delimited line.
 */
using System;
using System.Globalization;
using System.Text;
using System.Security.Permissions;			// for security attributes
using System.Runtime.Serialization;
using System.IO;

namespace LordaRen
{
	[Serializable]
	public class PartSummaryInfo : ISerializable
	{
		private int _inst;
		private int _nVersion;
		private string _sStl;
		private string _sCmb;
		private string _sModelerType;
		private string _sPartInterior;
		private string _sSupportFill;
		private string _sAppVersion;
		private float _fStlScale;
		private float[] _fStlSize;
		private double _fModelVol;
		private double _fSupportVol;
		private double _fLayerRes;
		private TimeSpan _tsEstBuildTime;
		private DateTime _date;
		private string _sModelerTypeInternal;
		private string _sPartInteriorInternal;
		private string _sSupportFillInternal;

		/// <summary>
		/// Every key read here must be present, since SerializationInfo getters throw on a missing
		/// name. The internal strings and _inst are not stored, so they come back null and 0, and
		/// the instance counter is not advanced.
		/// </summary>
		protected PartSummaryInfo(SerializationInfo info, StreamingContext context)
		{
			_nVersion = info.GetInt32("Version");

			_sStl = info.GetString("Stl");
			_sCmb = info.GetString("Cmb");
			_sModelerType = info.GetString("Printer");
			_sPartInterior = info.GetString("Interior");
			_sSupportFill = info.GetString("Support");
			_sAppVersion = info.GetString("Ver");
			_fStlScale = info.GetSingle("Scale");
			// Always rebuilt as a three-element X, Y, Z array, which PrintDebug, DumpDataForPUD
			// and GetObjectData index directly.
			_fStlSize = new float[3];
			_fStlSize[0] = info.GetSingle("X");
			_fStlSize[1] = info.GetSingle("Y");
			_fStlSize[2] = info.GetSingle("Z");
			_fModelVol = info.GetSingle("ModelV");
			_fSupportVol = info.GetSingle("SupportV");
			_fLayerRes = info.GetSingle("LayerRes");
			// Stored as total seconds; for example 1 day 3 hours 5 minutes round-trips as 97500
			// seconds.
			_tsEstBuildTime = TimeSpan.FromSeconds(info.GetDouble("EstTime"));
			_date = info.GetDateTime("Date");
		}

		/// <summary>
		/// 
		/// Version 1.  Adds ability to de-serialize version 1 objects.
		/// </summary>
		private static int currentVersion = 1;

		// Used to keep track of instance count
		private static int _numinst = -1;


		/// <summary>
		/// Default constructor.
		/// </summary>
		public PartSummaryInfo()
		{
			// The version parts come from the process's entry assembly, so the text reflects the
			// running program.
			Version vers = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
			int major = vers.Major;
			int minor = vers.Minor;
			int build = vers.Build;
			int revision = vers.Revision;

			_nVersion = PartSummaryInfo.currentVersion;

			// Increment object instance counter
			_numinst++;
			// _numinst starts at -1 and is shared by all instances, so the first object built in a
			// process gets ID 0, the next 1, and so on.
			_inst = _numinst;

			System.Resources.ResourceManager rm = commonnet.RaldezaUtil.GetStringResources();

			StringBuilder strStart = new StringBuilder(80);
			strStart.AppendFormat(rm.GetString("VersionNumber"), major, minor);
			if (build > 0)
				strStart.AppendFormat(".{0}", build);
			strStart.Append(" ");
			strStart.AppendFormat(rm.GetString("BuildNumber"), revision);
			_sAppVersion = strStart.ToString();

			_sStl = "";
			_sCmb = "";
			_sModelerType = "";
			_sPartInterior = "";
			_sSupportFill = "";
			// Starts as three zeros for the caller to fill or replace; layer resolution defaults
			// to 0.01 and the date to construction time.
			_fStlSize = new float[3];
			_fStlScale = 0.0f;
			_tsEstBuildTime = TimeSpan.Zero;
			_fModelVol = 0;
			_fSupportVol = 0;
			_fLayerRes = 0.01;
			_date = System.DateTime.Now;
		}

		#region Public properties

		public string StlPath
		{
			get
			{
				return _sStl;
			}
			set
			{
				_sStl = value;
			}
		}

		public string CmbPath
		{
			get
			{
				return _sCmb;
			}
			set
			{
				_sCmb = value;
			}
		}

		// Needed for tech support / production people
		public string ModelerType
		{
			get
			{
				return _sModelerType;
			}
			set
			{
				_sModelerType = value;
			}
		}

		public string PartInterior
		{
			get
			{
				return _sPartInterior;
			}
			set
			{
				_sPartInterior = value;
			}
		}

		public string SupportFill
		{
			get
			{
				return _sSupportFill;
			}
			set
			{
				_sSupportFill = value;
			}
		}

		public string AppVersion
		{
			get
			{
				return _sAppVersion;
			}
			set
			{
				_sAppVersion = value;
			}
		}

		/// <summary>
		/// Hands out and stores the array itself, so edits to the returned array change this
		/// object; the formatting and serialization methods expect at least three elements.
		/// </summary>
		public float[] StlSize
		{
			get
			{
				return _fStlSize;
			}
			set
			{
				_fStlSize = value;
			}
		}

		public float StlScale
		{
			get
			{
				return _fStlScale;
			}
			set
			{
				_fStlScale = value;
			}
		}

		// Needed for tech support / production people
		public TimeSpan EstimatedBuildTime
		{
			get
			{
				return _tsEstBuildTime;
			}
			set
			{
				_tsEstBuildTime = value;
			}
		}

		public double ModelMatlVolume
		{
			get
			{
				return _fModelVol;
			}
			set
			{
				_fModelVol = value;
			}
		}

		public double SupportMatlVolume
		{
			get
			{
				return _fSupportVol;
			}
			set
			{
				_fSupportVol = value;
			}
		}

		public double LayerRes
		{
			get
			{
				return _fLayerRes;
			}
			set
			{
				_fLayerRes = value;
			}
		}

		public DateTime CompleteDate
		{
			get
			{
				return _date;
			}
			set
			{
				_date = value;
			}
		}
		#endregion

		#region Class operations

		public void PrintDebug()
		{
			StringWriter sw = new StringWriter();

			sw.WriteLine("Part Summary Info.  Object version = {0}", _nVersion);
			sw.WriteLine("STL path: {0}", _sStl);
			sw.WriteLine("CMB path: {0}", _sCmb);
			sw.WriteLine("Printer type: {0}", _sModelerType);
			sw.WriteLine("Printer type (internal): {0}", _sModelerTypeInternal);
			sw.WriteLine("STL size: ({0}, {1}, {2})",
				   Convert.ToString(_fStlSize[0], CultureInfo.InvariantCulture),
				   Convert.ToString(_fStlSize[1], CultureInfo.InvariantCulture),
				   Convert.ToString(_fStlSize[2], CultureInfo.InvariantCulture));
			sw.WriteLine("STL scale: {0}", Convert.ToString(_fStlScale, CultureInfo.InvariantCulture));
			// Whole days fold into hours, so 1 day 3 h 5 min prints as 27:5, with minutes not
			// padded here.
			int hoursFromDays = _tsEstBuildTime.Days * 24;
			sw.WriteLine("Estimated build time (HH:MM): {0}:{1}", _tsEstBuildTime.Hours + hoursFromDays,
				_tsEstBuildTime.Minutes);
			sw.WriteLine("Model material volume: {0}", Convert.ToString(_fModelVol, CultureInfo.InvariantCulture));
			sw.WriteLine("Support material volume: {0}", Convert.ToString(_fSupportVol, CultureInfo.InvariantCulture));
			sw.WriteLine("Layer resolution: {0}", Convert.ToString(_fLayerRes, CultureInfo.InvariantCulture));
			sw.WriteLine("Part interior: {0}", _sPartInterior);
			sw.WriteLine("Support fill: {0}", _sSupportFill);
			sw.WriteLine("Application version: {0}", _sAppVersion);
			sw.WriteLine("Date: {0}", _date.ToString());

			System.Diagnostics.Debug.WriteLine(sw.ToString());
		}
		#endregion

		#region PUD Enhancements - INTERNAL USE

		// These properties are used by the PartUsageDatabase entry logic. This way
		// the tech support/production team doesn't see this information, only saved
		// in the .prt file.
		public string ModelerTypeInternal
		{
			get
			{
				return _sModelerTypeInternal;
			}
			set
			{
				_sModelerTypeInternal = value;
			}
		}

		public string PartInteriorInternal
		{
			get
			{
				return _sPartInteriorInternal;
			}
			set
			{
				_sPartInteriorInternal = value;
			}
		}

		public string SupportFillInternal
		{
			get
			{
				return _sSupportFillInternal;
			}
			set
			{
				_sSupportFillInternal = value;
			}
		}

		// Simple ID field.
		public int ID
		{
			// Assigned only by the public constructor from the static counter; read-only and not
			// serialized.
			get { return _inst; }
		}

		// This routine is designed to append de-serialized values together into a long string. 
		// Call this routine to create a data string that will eventually put into the PUD database.
		public string DumpDataForPUD()
		{
			// Field order is fixed, and every value but the first is preceded by "|", so consumers
			// can split on it. Numbers use invariant culture, so the decimal separator is always a
			// period. A null internal string yields an empty field.
			StringBuilder sb = new StringBuilder(64);

			sb.AppendFormat("{0}", _nVersion);
			sb.AppendFormat("|{0}", _inst);
			sb.AppendFormat("|{0}", _date.ToString(CultureInfo.InvariantCulture));
			sb.AppendFormat("|{0}", _sModelerTypeInternal);
			sb.AppendFormat("|{0}", _fLayerRes.ToString("F3", CultureInfo.InvariantCulture));
			sb.AppendFormat("|{0}", _sPartInteriorInternal);
			sb.AppendFormat("|{0}", _sSupportFillInternal);
			// "0.0###" keeps one to four decimals, so a scale of 2 gives 2.0 and 1.23456 gives
			// 1.2346; sizes use two fixed decimals.
			sb.AppendFormat("|{0}", _fStlScale.ToString("0.0###", CultureInfo.InvariantCulture));
			sb.AppendFormat("|{0}", _fStlSize[0].ToString("F2", CultureInfo.InvariantCulture));
			sb.AppendFormat("|{0}", _fStlSize[1].ToString("F2", CultureInfo.InvariantCulture));
			sb.AppendFormat("|{0}", _fStlSize[2].ToString("F2", CultureInfo.InvariantCulture));

			int minutesOnly = _tsEstBuildTime.Minutes;
			int hoursFromDays = _tsEstBuildTime.Days * 24;
			// Unlike PrintDebug, minutes are padded to two digits, so 1 day 3 h 5 min becomes
			// 27:05.
			sb.AppendFormat("|{0}:{1}", _tsEstBuildTime.Hours + hoursFromDays, minutesOnly.ToString("D2"));

			sb.AppendFormat("|{0}", _fModelVol.ToString("F3", CultureInfo.InvariantCulture));
			sb.AppendFormat("|{0}", _fSupportVol.ToString("F3", CultureInfo.InvariantCulture));

			return sb.ToString();
		}

		#endregion


		#region Serialization: ISerialization Members

		/// <summary>
		/// Requires the serialization-formatter permission before fields are handed to a formatter.
		/// </summary>
		[SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// These keys are exactly those the protected constructor reads back; a new field needs
			// a matching pair in both places, and data without a newly added key would fail to
			// load.
			info.AddValue("Version", _nVersion);

			info.AddValue("Stl", _sStl);
			info.AddValue("Cmb", _sCmb);
			info.AddValue("Printer", _sModelerType);
			info.AddValue("Interior", _sPartInterior);
			info.AddValue("Support", _sSupportFill);
			info.AddValue("Ver", _sAppVersion);
			info.AddValue("Scale", _fStlScale);
			info.AddValue("X", _fStlSize[0]);
			info.AddValue("Y", _fStlSize[1]);
			info.AddValue("Z", _fStlSize[2]);
			info.AddValue("ModelV", _fModelVol);
			info.AddValue("SupportV", _fSupportVol);
			info.AddValue("LayerRes", _fLayerRes);
			// Saved as total seconds, a double, and rebuilt with TimeSpan.FromSeconds on load.
			info.AddValue("EstTime", _tsEstBuildTime.TotalSeconds);
			info.AddValue("Date", _date);
		}
		#endregion Serialization
	}
}
