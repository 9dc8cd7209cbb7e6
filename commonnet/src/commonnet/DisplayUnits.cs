using System;
using System.Globalization;
using System.Resources;
using System.Text;
using System.Threading;

namespace commonnet
	{
  /// <summary>
  /// Container class that holds information about the current display units (English or Metric).
  /// </summary>
	public class DisplayUnits
		{
		// DisplayUnits member variables
		private string _displayUnits;							// The current display units

    /// <summary>
    /// Loaded on first use in LocalizedUnits, and reloaded while a UI culture override is active
    /// and does not match the thread's culture.
    /// </summary>
    private ResourceManager _rmPucApp;        // Resource for localized strings in PUCApplication

    public event DisplayUnitEventHandler UnitChangeEvent;

    /// <summary>
    /// Constructor.
    /// </summary>
		public DisplayUnits()
			{
			// DisplayUnits member variable initialization
			_displayUnits = "";
			}

    /// <summary>
    /// Gets a reference to the current display units.
    /// </summary>
    public string Units
      {
      // This is an empty string until SetUnits is called.
      get { return (_displayUnits); }
      }

    /// <summary>
    /// Set display units.
    /// </summary>
    /// <param name="owner"> Object requesting this display units change.  Passed along to all event handlers. </param>
    /// <param name="newval"> New display units </param>
		public void SetUnits(object owner, string newval)
			{
      // Nothing happens when the value is unchanged. A null newval is always applied, and so is
      // any value while the current one is null.
      if (_displayUnits == null || null == newval || !_displayUnits.Equals(newval))
        {
        _displayUnits = newval;

        // Set the desired units in the applications
        StringBuilder sbInsightCommand = new StringBuilder(100);
        // For example, "mm" produces "set displayUnits mm".
        sbInsightCommand.AppendFormat("set displayUnits {0}", _displayUnits);

        // The same command goes to all three applications before listeners are told of the change.
        Module1.doInsightCmd(sbInsightCommand.ToString(), null, 0);
        Module1.doSpdqCmd(sbInsightCommand.ToString(), null, 0);
        Module1.doAdminCmd(sbInsightCommand.ToString(), null, 0);

        // Handlers receive this instance as subj and the caller's owner unchanged.
        if (null != UnitChangeEvent) UnitChangeEvent(this, owner);
        }
  		}

    protected void raise_UnitChangeEvent(object subj, object owner)
      {
      if (null != UnitChangeEvent) UnitChangeEvent(subj, owner);
      }

    /// <summary>
    /// Get the length specified in inches converted to display units. Display units are Metric or English
    /// </summary>
    /// <returns> Length in the user preferred display units </returns>
    public double LengthToDisplayUnits(double length)
      {
      double displayUnitLength = length;


      // Only "mm" counts as metric. Any other value, including "", leaves the length in inches.
      // For example, 2 in gives 50.8.
      if (_displayUnits.Equals("mm"))
        {
        // Convert linear dimension from inches to millimeters
        displayUnitLength = length * 25.4;
        }

      return (displayUnitLength);
      }

    /// <summary>
    /// Get the volume specified in inches cubed converted to display units cubed. Display units are Metric or English
    /// </summary>
    /// <returns> Volume in the user preferred display units </returns>
    public double VolumeToDisplayUnits(double volume)
      {
      double displayUnitVolume = volume;


      // Metric volume is in cubic centimetres, not cubic millimetres, matching CubicVolumeUnits.
      // For example, 10 in³ gives 163.87064.
      if (_displayUnits.Equals("mm"))
        {
        // Convert volume measurement from inches cubed to centimeters cubed
        displayUnitVolume = volume * 16.387064;
        }

      return (displayUnitVolume);
      }

    /// <summary>
    /// Get the length specified in display units converted to inches
    /// </summary>
    /// <returns> Length in inches </returns>
    public double DisplayLengthToInches(double length)
      {
      double inchesLength = length;

      // For example, 50.8 mm gives 2 in.
      if (_displayUnits.Equals("mm"))
        {
        // Convert linear dimension from millimters to inches
        inchesLength = length / 25.4;
        }

      return (inchesLength);
      }

    /// <summary>
    /// Get the length (in string format) specified in display units converted to inches (in string format
    /// </summary>
    /// <param name="length"> Input length in display units (as string) </param>
    /// <returns> Length in inches (as string) </returns>
    public string DisplayLengthToInches(string length)
      {
      double inchesLength;

      // The input is parsed with the current culture and the result is written with the invariant
      // culture. Text that is not a number throws.
      if (_displayUnits.Equals("mm"))
        {
        // Convert linear dimension from millimters to inches
        inchesLength = (double.Parse(length) / 25.4);
        }
      else
        {
        inchesLength = (double.Parse(length));
        }

      return (inchesLength.ToString(CultureInfo.InvariantCulture));
      }

    /// <summary>
    /// Gets the cubic volume units (localized) corresponding to the current display units.
    /// </summary>
    public string CubicVolumeUnits
      {
      get
        {
        string units;
        if (_displayUnits.Equals("mm"))
          {
          units = String.Format("cm{0}", Char.ToString('\x00b3'));
          }
        else
          {
          units = String.Format("in{0}", Char.ToString('\x00b3'));
          }
        return units;
        }
      }

    /// <summary>
    /// Gets the localized length units corresponding to the current display units.
    /// </summary>
    public String LocalizedUnits
      {
      get
        {
        // Resources load once and are then reloaded only when the override culture differs from
        // the thread's UI culture.
        if (_rmPucApp == null)
          {
          _rmPucApp = RaldezaUtil.GetPucApplicationResources();
          }
        else if (RaldezaUtil.UseUICultureOverride && !Thread.CurrentThread.CurrentUICulture.Equals(RaldezaUtil.UICultureOverride))
          {
          _rmPucApp = RaldezaUtil.GetPucApplicationResources();
          }

        // The resource keys are "Millimeters" and "Inches". Any unit other than "mm" returns the
        // inches text.
        if (_displayUnits.Equals("mm"))
          {
          return _rmPucApp.GetString("Millimeters");
          }
        return _rmPucApp.GetString("Inches");
        }
      }

    /// <summary>
    /// Display units changed event handler
    /// </summary>
    public delegate void DisplayUnitEventHandler(object subj, object owner);
		}
  }
