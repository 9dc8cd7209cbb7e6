/*
 * Defines the status codes a pack operation can report, and a mutable record that carries one such
 * code with compatibility flags, requirement and actual strings, and X and Y sizes. The enum's
 * primary members count up from zero, and a second set of names reuses those same values.
 * PackCompatInfo has no behavior of its own: it starts in a success state and callers set each
 * property directly.
 */
using ModelServerTypes;

namespace PackMethods
{
	/// <summary>
	/// Members up to MaxCountLimit take consecutive values from 0, so NumberOfCodes equals 23,
	/// which is their count.
	/// </summary>
	public enum PackErrorCode : int
    {
        Success = 0,
        MissingCmb,
		IncompatibleModeler,
		UnavailableMaterial,
        IncompatibleLayerResolution,
        IncompatiblePartMaterial,
        IncompatibleSupportMaterial,
        IncompatiblePartTip,
        IncompatibleSupportTip,
        IncompatibleBuildMode,
        PartDoesNotFit,
        PartLargerThanEnvelope,
        PriorSWVersion,
        UnableToConnect,
        PrintFailed,
        OutOfEnvelope,
        EnvelopeMaxX,
        EnvelopeMaxY,
        EnvelopeMinX,
        EnvelopeMinY,
        UserCancel,
        InvalidFileName,
        MaxCountLimit,
        NumberOfCodes,
        /// <summary>
        /// These alternate names have explicit values equal to primary members, so they add no new
        /// codes and do not shift NumberOfCodes. Because values are shared, Enum.ToString on such a
        /// value may return either name.
        /// </summary>
        OneModelOK = Success, MissingCMBDimsOrPartCount = MissingCmb, CMBTypeMismatch = IncompatibleModeler, CMBModelFormulationIncompat = UnavailableMaterial, CMBLayerResolutionIncompat = IncompatibleLayerResolution, CMBModelTypeIncompat = IncompatiblePartMaterial, CMBSupportTypeIncompat = IncompatibleSupportMaterial, CMBPartTipSizeIncompat = IncompatiblePartTip, CMBSupportTipSizeIncompat = IncompatibleSupportTip, CMBBuildModeIncompat = IncompatibleBuildMode,
        PartsOverlap = PartDoesNotFit, CannotFit = PartLargerThanEnvelope, PriorVersionCmb = PriorSWVersion, CouldNotConnectToModer = UnableToConnect, DownloadedStatusOnModeler = PrintFailed, CMBOutsideEnvelopeOrMissingEnvelope = OutOfEnvelope,
        /// <summary>
        /// The pairing here does not follow axis order: the XY name maps to EnvelopeMinX and the Y
        /// name maps to EnvelopeMaxY.
        /// </summary>
        CMBXOutsideEnvelope = EnvelopeMaxX, CMBXYOutsideEnvelope = EnvelopeMinX, CMBYOutsideEnvelope = EnvelopeMaxY, CMBZOutsideEnvelope = EnvelopeMinY, CanceledByOperator = UserCancel, PartsNamesExceedLimit = InvalidFileName, ModelerMaxCount = MaxCountLimit
	}

    public class PackCompatInfo
    {
        private PackErrorCode _packStatus;
        private bool _modelerMismatch, _cmbMismatch, _priorVersion, _allowedTypeMismatch;
        private string _modelerReq, _cmbReq, _cmbActual;
        private double _cmbXsize, _cmbYsize;

        /// <summary>
        /// Starts in the success state with every flag false, all strings empty rather than null,
        /// and both sizes zero.
        /// </summary>
        public PackCompatInfo()
        {
            _packStatus = PackErrorCode.Success;
            _modelerMismatch = false;
            _cmbMismatch = false;
            _priorVersion = false;
            _allowedTypeMismatch = false;
            _cmbXsize = _cmbYsize = 0.0;
            _modelerReq = _cmbReq = _cmbActual = "";
        }
        public PackErrorCode PackStatus { get { return _packStatus; } set { _packStatus = value; } }
        public bool ModelerMismatch { get { return _modelerMismatch; } set { _modelerMismatch = value; } }
        public bool CMBMismatch { get { return _cmbMismatch; } set { _cmbMismatch = value; } }
        public string ModelerPrereq { get { return _modelerReq; } set { _modelerReq = value; } }
        public string CMBPrereq { get { return _cmbReq; } set { _cmbReq = value; } }
        public string CMBActual { get { return _cmbActual; } set { _cmbActual = value; } }
        public bool TypeMismatchAllowed { get { return _allowedTypeMismatch; } set { _allowedTypeMismatch = value; } }
        public bool PriorVersionCMB { get { return _priorVersion; } set { _priorVersion = value; } }
        public double CmbXSize { get { return _cmbXsize; } set { _cmbXsize = value; } }
        public double CmbYSize { get { return _cmbYsize; } set { _cmbYsize = value; } }
    }

}
