using System;
using System.Collections.Specialized;      // For the NameValueCollection
using System.Diagnostics;

namespace commonnet
{
	/// <summary>
	/// ModelerInfo class - access to data about the current modeler.
	/// </summary>
	public class ModelerInfo
	  {
	  // ModelerInfo member variables
	  private string _modelerType;		// The type of the modeler
		private string _modelerName;		// The name of the modeler
		private string _modelerIP;			// The IP address of the modeler
		private string _serialNum;			// The serial number of the modeler
		private string _materials;			// The modeler materials
		private string _modelerStatus;		// The current status of the modeler
		/// <summary>
		/// The localized text and the state are derived from _modelerStatus in SetModelerStatus,
		/// and all three are compared and copied as a group.
		/// </summary>
		private string _modelerStatusLocalized;		// The current status of the modeler

		private ModelerState _modelerState;		// The current state of the modeler

		private string _modelMaterialName;			// The name of the modeling material in the current tray
		private string _supportMaterialName;		// The name of the support material in the current tray
		private float _modelMaterialVolume;			// Modeling material volume in the current tray in cubic centimeters
    private float _supportMaterialVolume;		// Support material volume in the current tray in cubic centimeters

    // StatusNotify member variables
    private StatusNotifySettings _statusNotifySettings; // Email notification settings

    // ModelerInfo events
    public event ModelerNameEventHandler ModelerNameChangeEvent;
    public event ModelerIPEventHandler ModelerIPChangeEvent;
    public event ModelerSerialNumberEventHandler ModelerSerialNumberChangeEvent;
    public event ModelerStatusEventHandler ModelerStatusChangeEvent;
    public event MaterialChangeEventHandler MaterialChangeChangeEvent;
    public event StatusNotifySettingsEventHandler StatusNotifySettingsChangeEvent;
    public event ModelerTypeEventHandler ModelerTypeChangeEvent;
    public event ModelerMaterialsEventHandler ModelerMaterialsChangeEvent;

    /// <summary>
    /// Constructor.
    /// </summary>
		public ModelerInfo()
		  {
      // ModelerInfo member variable initialization
      _modelerType = "";
      _modelerName = "";
      _modelerIP = "";
      _serialNum = "";
      _materials = "";
      _modelerStatus = "";
      _modelerStatusLocalized = "";
      // A new object starts Disconnected with empty, non-null strings, which CopyModelerInfo
      // depends on because it calls Equals on this object's fields.
      _modelerState = ModelerState.Disconnected;
      _modelMaterialName = "";
			_supportMaterialName = "";
			_modelMaterialVolume = 0.0f;
			_supportMaterialVolume = 0.0f;

      // StatusNotify member variable initialization
      _statusNotifySettings = new StatusNotifySettings();
		  }

		/// <summary>
		/// Copy all fields from src into this object
		/// </summary>
		/// <param name="source"> Source to copy fields from </param>
		/// <param name="owner"> Object copying fields (passed along to all event handlers </param>
		public void CopyModelerInfo(ModelerInfo source, object owner)
		  {
		  // Every field is copied before any event is raised, so each handler sees the fully
		  // updated object. Events fire in a fixed order: type, name, IP, serial number,
		  // materials, status, material. The StatusNotify settings are not copied. A null field in
		  // this object throws here, while a null field in source simply gets copied.
		  bool modelerTypeChanged = false;
		  bool modelerNameChanged = false;
		  bool modelerIPChanged = false;
		  bool modelerSNChanged = false;
		  bool modelerMaterialsChanged = false;
		  bool statusChanged = false;
		  bool materialChanged = false;

		  // ModelerInfo field copying

		  // Check for modeler type change
		  if (!_modelerType.Equals(source._modelerType))
			  {
			  _modelerType = source._modelerType;
			  modelerTypeChanged = true;
			  }

		  // Check for modeler name change
		  if (!_modelerName.Equals(source._modelerName))
			  {
			  _modelerName = source._modelerName;
			  modelerNameChanged = true;
			  }

		  // Check for modeler IP change
		  if (!_modelerIP.Equals(source._modelerIP))
			  {
			  _modelerIP = source._modelerIP;
			  modelerIPChanged = true;
			  }

		  // Check for serial number change
		  if (!_serialNum.Equals(source._serialNum))
			  {
			  _serialNum = source._serialNum;
			  modelerSNChanged = true;
			  }

		  // Check for materials change
		  if (!_materials.Equals(source._materials))
			  {
			  _materials = source._materials;
			  modelerMaterialsChanged = true;
			  }

		  // Check for modeler status change
		  if (!_modelerStatus.Equals(source._modelerStatus) || !_modelerStatusLocalized.Equals(source._modelerStatusLocalized) || _modelerState != source._modelerState)
				{
				// The three status fields raise a single status event, even if only one of them
				// differs.
				_modelerStatus = source._modelerStatus;
				_modelerStatusLocalized = source._modelerStatusLocalized;
				_modelerState = source._modelerState;
				statusChanged = true;
				}

		  // Check for material change
		  if (!_modelMaterialName.Equals(source._modelMaterialName) || !_supportMaterialName.Equals(source._supportMaterialName) || _modelMaterialVolume != source._modelMaterialVolume || _supportMaterialVolume != source._supportMaterialVolume)
				{
				// The volumes are compared exactly as floats, so any tiny difference counts as a
				// material change.
				_modelMaterialName = source._modelMaterialName;
				_supportMaterialName = source._supportMaterialName;
				_modelMaterialVolume = source._modelMaterialVolume;
				_supportMaterialVolume = source._supportMaterialVolume;
				materialChanged = true;
				}

		  // Raise modeler type change event if things changed
		  if (modelerTypeChanged && (null != ModelerTypeChangeEvent)) ModelerTypeChangeEvent(this, owner);

			// Raise modeler name change event if things changed
		  if (modelerNameChanged && (null != ModelerNameChangeEvent)) ModelerNameChangeEvent(this, owner);

			// Raise modeler IP change event if things changed
		  if (modelerIPChanged && (null != ModelerIPChangeEvent)) ModelerIPChangeEvent(this, owner);

		  // Raise serial number change event if things changed
		  if (modelerSNChanged && (null != ModelerSerialNumberChangeEvent)) ModelerSerialNumberChangeEvent(this, owner);

		  // Raise modeler materials change event if things changed
		  if (modelerMaterialsChanged && (null != ModelerMaterialsChangeEvent)) ModelerMaterialsChangeEvent(this, owner);

			// Raise modeler status change event if things changed
			if (statusChanged && (null != ModelerStatusChangeEvent)) ModelerStatusChangeEvent(this, owner);

			// Raise material change event if things changed
			if (materialChanged && (null != MaterialChangeChangeEvent)) MaterialChangeChangeEvent(this, owner);
		  }

    // ModelerInfo methods and properties

    /// <summary>
    /// Gets a reference to the modeler type.
    /// </summary>
    public string ModelerType
      {
      get { return (_modelerType); }
      }

    /// <summary>
    /// Sets the modeler type.
    /// </summary>
    /// <param name="owner"> Object requesting this modeler type change.  Passed along to all event handlers. </param>
    /// <param name="newval"> New modeler type </param>
    public void SetModelerType(object owner, string newval)
      {
      // The event is raised when the value differs or when either side is null, so assigning null
      // raises it on every call. The name, IP, serial number and materials setters follow the same
      // rule.
      if (_modelerType == null || null == newval || !_modelerType.Equals(newval))
        {
        _modelerType = newval;
        if (null != ModelerTypeChangeEvent) ModelerTypeChangeEvent(this, owner);
        }
      }

    /// <summary>
    /// Gets a reference to the modeler name.
    /// </summary>
    public string ModelerName
      {
      get { return (_modelerName); }
      }

		/// <summary>
		/// Sets the modeler name.
		/// </summary>
		/// <param name="owner"> Object requesting this modeler name change.  Passed along to all event handlers. </param>
		/// <param name="newval"> New modeler name </param>
		public void SetModelerName(object owner, string newval)
		  {
		  if (_modelerName == null || null == newval || !_modelerName.Equals(newval))
				{
				_modelerName = newval;
				if (null != ModelerNameChangeEvent) ModelerNameChangeEvent(this, owner);
				}
		  }

    /// <summary>
    /// Gets a reference to the modeler ip.
    /// </summary>
    public string ModelerIP
      {
      get { return (_modelerIP); }
      }

    /// <summary>
    /// Sets the modeler IP.
    /// </summary>
    /// <param name="owner"> Object requesting this modeler ip change.  Passed along to all event handlers. </param>
    /// <param name="newval"> New modeler ip </param>
    public void SetModelerIP(object owner, string newval)
      {
      if (_modelerIP == null || null == newval || !_modelerIP.Equals(newval))
				{
				_modelerIP = newval;
				if (null != ModelerIPChangeEvent) ModelerIPChangeEvent(this, owner);
				}
		  }

    /// <summary>
    /// Gets a reference to the modeler serial number.
    /// </summary>
    public string ModelerSerialNumber
      {
      get { return (_serialNum); }
      }

		/// <summary>
		/// Sets the modeler serial number.
		/// </summary>
		/// <param name="owner"> Object requesting this modeler serialnumber change.  Passed along to all event handlers. </param>
		/// <param name="newval"> New modeler serialnumber </param>
		public void SetModelerSerialNumber(object owner, string newval)
		  {
		  if (_serialNum == null || null == newval || !_serialNum.Equals(newval))
				{
				_serialNum = newval;
				if (null != ModelerSerialNumberChangeEvent) ModelerSerialNumberChangeEvent(this, owner);
				}
		  }

    /// <summary>
    /// Gets a reference to the modeler materials.
    /// </summary>
    public string Materials
      {
      get { return (_materials); }
      }

		/// <summary>
		/// Sets the modeler materials.
		/// </summary>
		/// <param name="owner"> Object requesting this modeler materials change.  Passed along to all event handlers. </param>
		/// <param name="newval"> New modeler materials </param>
		public void SetModelerMaterials(object owner, string newval)
		  {
		  if (_materials == null || null == newval || !_materials.Equals(newval))
				{
				_materials = newval;
				if (null != ModelerMaterialsChangeEvent) ModelerMaterialsChangeEvent(this, owner);
				}
		  }

    /// <summary>
    /// Gets a reference to the modeler status.
    /// </summary>
    public string ModelerStatus
      {
      get { return (_modelerStatus); }
      }

		/// <summary>
		/// Gets a reference to the localized modeler status string.
		/// </summary>
		public string ModelerStatusLocalized
		  {
		  get { return (_modelerStatusLocalized); }
		  }

		/// <summary>
		/// Gets a reference to the modeler state.
		/// </summary>
		public ModelerState ModelerState
		  {
		  get { return (_modelerState); }
		  }

    /// <summary>
    /// Sets the modeler status.
    /// </summary>
    /// <param name="owner"> Object requesting this modeler status change.  Passed along to all event handlers. </param>
    /// <param name="newval"> New modeler status </param>
    public void SetModelerStatus(object owner, string newval)
      {
      // This logs every call, including ones that change nothing. Debug.WriteLine is compiled only
      // into DEBUG builds.
      Debug.WriteLine(String.Format("CATEX: ModelerInfo::SetModelerStatus - {0}", newval));

			// Only the raw string is compared. The localized text and the state are always
			// recomputed from it together.
			if (_modelerStatus == null || null == newval || !_modelerStatus.Equals(newval))
			  {
			  _modelerStatus = newval;
			  // A null status throws inside the resource lookup after _modelerStatus has already
			  // been set to null, and no event is raised.
			  _modelerStatusLocalized = ModelerStateUtil.LocalizeStatusString(newval);
			  // "Part Done" maps to the PartDone state. Any string that names no state gives
			  // UNKNOWN.
			  _modelerState = ModelerStateUtil.StatusStringToModelerState(newval);
			  if (null != ModelerStatusChangeEvent) ModelerStatusChangeEvent(this, owner);
			  }
			}

    // StatusNotify methods and properties

    /// <summary>
    /// Gets a reference to the StatusNotify settings.
    /// </summary>
    public StatusNotifySettings StatusNotifySettings
      {
      get { return (_statusNotifySettings); }
      }

    /// <summary>
    /// Sets the StatusNotify SMTP server.
    /// </summary>
    /// <param name="owner"> Object requesting this SMTP server change. </param>
    /// <param name="newval"> New SMTP server value. </param>
    public void SetStatusNotifySMTPServer(object owner, string newval)
      {
      // The StatusNotify setters raise no event. Callers finish a batch of changes with one call
      // to StatusNotifyChangeComplete.
      if (_statusNotifySettings.SMTPServer == null || null == newval || !_statusNotifySettings.SMTPServer.Equals(newval))
        {
        _statusNotifySettings.SMTPServer = newval;
        }
      }

    /// <summary>
    /// Sets the StatusNotify email recipients.
    /// </summary>
    /// <param name="owner"> Object requesting this email recipients change. </param>
    /// <param name="newval"> New email recipients value. </param>
    public void SetStatusNotifyEMailRecipients(object owner, NameValueCollection newval)
      {
      // This assigns with no change check and raises no event.
      _statusNotifySettings.EMailRecipients = newval;
      }

    /// <summary>
    /// Sets the StatusNotify enabled settings.
    /// </summary>
    /// <param name="owner"> Object requesting this settings change. </param>
    /// <param name="newval"> New enabled value. </param>
    public void SetStatusNotifyEnabled(object owner, bool newval)
      {
      StatusNotifySettings ss = _statusNotifySettings;
      if (ss.Enabled != newval)
        {
        ss.Enabled = newval;
        }
      }

    /// <summary>
    /// Sets the StatusNotify FromEmail.
    /// </summary>
    /// <param name="owner"> Object requesting this FromEmail change. </param>
    /// <param name="newval"> New FromEmail value. </param>
    public void SetStatusNotifyFromEmail(object owner, string newval)
      {
      if (_statusNotifySettings.FromEmail == null || null == newval || !_statusNotifySettings.FromEmail.Equals(newval))
        {
        _statusNotifySettings.FromEmail = newval;
        }
      }

    /// <summary>
    /// Sets the StatusNotify modelers.
    /// </summary>
    /// <param name="owner"> Object requesting this modelers change. </param>
    /// <param name="newval"> New modeler name value. </param>
    public void SetStatusNotifyModelers(object owner, StringCollection newval)
      {
      _statusNotifySettings.Modelers = newval;
      }

    /// <summary>
    /// Send StatusNotify notification of settings change complete.
    /// </summary>
    /// <param name="owner"> Object requesting this modelers change.  Passed along to all event handlers. </param>
    public void StatusNotifyChangeComplete(object owner)
      {
      // This raises the settings event every time, whether or not anything changed.
      raise_StatusNotifySettingsChangeEvent(this, owner);
      }

    // Material properties

    /// <summary>
    /// Get the name of the modeling material in the current tray.
    /// </summary>
    public string ModelMaterialName
      {
      get { return (_modelMaterialName); }
      }

    /// <summary>
    /// Get the name of the support material in the current tray.
    /// </summary>
    public string SupportMaterialName
      {
      get { return (_supportMaterialName); }
      }

    /// <summary>
    /// Get the amount of modeling material in the current tray in cubic centimeters.
    /// </summary>
    public float ModelMaterialVolume
      {
      get { return (_modelMaterialVolume); }
      }

		/// <summary>
		/// Get the amount of support material in the current tray in cubic centimeters.
		/// </summary>
		public float SupportMaterialVolume
		  {
		  get { return (_supportMaterialVolume); }
		  }

		/// <summary>
		/// Set material information
		/// </summary>
		/// <param name="owner"> Setting object - passed around to event listeners. </param>
		/// <param name="sModelMaterialName"> Model material name </param>
		/// <param name="sSupportMaterialName"> Support material name </param>
		/// <param name="fModelMaterialVolume"> Model material volume </param>
		/// <param name="fSupportMaterialVolume"> Support material volume </param>
		public void SetMaterialInfo(object owner, string sModelMaterialName, string sSupportMaterialName, float fModelMaterialVolume, float fSupportMaterialVolume)
		  {
		  // A stored volume of exactly 0 always counts as a change. For example, calling twice
		  // with a model volume of 0 raises the event both times. Names are compared with Equals
		  // on the stored value, so a null argument against a stored name counts as a change.
		  if (_modelMaterialName == null || !_modelMaterialName.Equals(sModelMaterialName) ||
				_supportMaterialName == null || !_supportMaterialName.Equals(sSupportMaterialName) ||
				0 == _modelMaterialVolume || _modelMaterialVolume != fModelMaterialVolume ||
				0 == _supportMaterialVolume || _supportMaterialVolume != fSupportMaterialVolume)
			  {
			  _modelMaterialName = sModelMaterialName;
			  _supportMaterialName = sSupportMaterialName;
			  _modelMaterialVolume = fModelMaterialVolume;
			  _supportMaterialVolume = fSupportMaterialVolume;

        if (null != MaterialChangeChangeEvent) MaterialChangeChangeEvent(this, owner);
        }
			}

    // Raise event methods

    protected void raise_ModelerTypeChangeEvent(object subj, object owner)
      {
      // These raise_ helpers let a subclass raise an event with any subject and no change check.
      // The public setters raise their events directly, not through these.
      if (null != ModelerTypeChangeEvent) ModelerTypeChangeEvent(subj, owner);
      }

    protected void raise_ModelerNameChangeEvent(object subj, object owner)
      {
      if (null != ModelerNameChangeEvent) ModelerNameChangeEvent(subj, owner);
      }

    protected void raise_ModelerIPChangeEvent(object subj, object owner)
      {
      if (null != ModelerIPChangeEvent) ModelerIPChangeEvent(subj, owner);
      }

    protected void raise_ModelerSerialNumberChangeEvent(object subj, object owner)
      {
      if (null != ModelerSerialNumberChangeEvent) ModelerSerialNumberChangeEvent(subj, owner);
      }

    protected void raise_ModelerMaterialsChangeEvent(object subj, object owner)
      {
      if (null != ModelerMaterialsChangeEvent) ModelerMaterialsChangeEvent(subj, owner);
      }

    protected void raise_ModelerStatusChangeEvent(object subj, object owner)
      {
      if (null != ModelerStatusChangeEvent) ModelerStatusChangeEvent(subj, owner);
      }

    protected void raise_StatusNotifySettingsChangeEvent(object subj, object owner)
      {
      if (null != StatusNotifySettingsChangeEvent) StatusNotifySettingsChangeEvent(subj, owner);
      }

    protected void raise_MaterialChangeChangeEvent(object subj, object owner)
      {
      if (null != MaterialChangeChangeEvent) MaterialChangeChangeEvent(subj, owner);
      }

    /// <summary>
    /// Modeler type changed event
    /// </summary>
    public delegate void ModelerTypeEventHandler(object subj, object owner);

    /// <summary>
    /// Modeler name changed event
    /// </summary>
    public delegate void ModelerNameEventHandler(object subj, object owner);

    /// <summary>
    /// Modeler IP changed event
    /// </summary>
    public delegate void ModelerIPEventHandler(object subj, object owner);

    /// <summary>
    /// Modeler Serial Number changed event
    /// </summary>
    public delegate void ModelerSerialNumberEventHandler(object subj, object owner);

    /// <summary>
    /// Modeler Materials changed event
    /// </summary>
    public delegate void ModelerMaterialsEventHandler(object subj, object owner);

    /// <summary>
    /// Modeler status changed event
    /// </summary>
    public delegate void ModelerStatusEventHandler(object subj, object owner);

    /// <summary>
    /// StatusNotifySettingsChanged event
    /// </summary>
    public delegate void StatusNotifySettingsEventHandler(object subj, object owner);

    /// <summary>
    /// MaterialChange event
    /// </summary>
    public delegate void MaterialChangeEventHandler(object subj, object owner);
	  }
	}
