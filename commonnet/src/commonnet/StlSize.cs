using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;       // For the split function

namespace commonnet
  {
  /// <summary>
  /// Container class for the STL size and scale information on the PC.
  /// </summary>
  public class StlSize
    {
    // StlSize member variables
    private float[] _stlSize;							// Current Stl size (X,Y,Z) in inches from Raldeza
    private float _stlScale;							// Scale factor for the Stl model on Raldeza

    public event StlSizeEventHandler StlSizeChangeEvent;
    public event StlScaleEventHandler StlScaleChangeEvent;

    /// <summary>
    /// Constructor.
    /// </summary>
    public StlSize()
      {
      // StlSize member variable initialization
      _stlSize = new float[3];
      _stlSize[0] = 0.0f;
      _stlSize[1] = 0.0f;
      _stlSize[2] = 0.0f;
      // Scale starts at 0, so setting 1.0 at session start always counts as a change. A size set
      // to (0,0,0) raises no event.
      _stlScale = 0.0f;
      }

    /// <summary>
    /// Gets the STL model size.
    /// </summary>
    /// <returns>Size of the stl model in inches (X,Y,Z)</returns>
    public float[] Size
      {
      // Returns the internal array itself. Writing into it changes the size without raising
      // StlSizeChangeEvent and skews the next change check.
      get { return (_stlSize); }
      }

    /// <summary>
    /// Set the current Stl models size.
    /// </summary>
    /// <param name="owner"> Object requesting this stl size change.  Passed along to all event handlers. </param>
    /// <param name="newval"> New size whitespace separated in inches (X Y Z format) </param>
    public void SetSize(object owner, string newval)
      {
      float[] sizes = new float[3];

      // Split the value into size components
      string[] sizeStrings = Regex.Split(newval, @"[ ]+");

      // Splits only on spaces. A leading space or a tab gives FormatException, fewer than three
      // parts throws IndexOutOfRangeException, and extra parts are ignored. With invariant
      // culture, "1.5 2 0.25" reads as 1.5, 2 and 0.25 in any locale.
      sizes[0] = (float)Convert.ToDouble(sizeStrings[0], CultureInfo.InvariantCulture);
      sizes[1] = (float)Convert.ToDouble(sizeStrings[1], CultureInfo.InvariantCulture);
      sizes[2] = (float)Convert.ToDouble(sizeStrings[2], CultureInfo.InvariantCulture);

      SetSize(owner, sizes);
      }

    public void SetSize(object owner, float[] newval)
      {
      // Get a reference to the size array we uses to store X, Y, Z.
      float[] sizes = _stlSize;

      // See if the size changed
      if (newval[0] != sizes[0] || newval[1] != sizes[1] || newval[2] != sizes[2])
        {
        // Copies into the existing array instead of replacing it, so arrays obtained earlier from
        // Size see the new values.
        sizes[0] = newval[0];
        sizes[1] = newval[1];
        sizes[2] = newval[2];
        // Raise the event
        if (null != StlSizeChangeEvent) StlSizeChangeEvent(this, owner);
        }
      }

    protected void raise_StlSizeChangeEvent(object subj, object owner)
      {
      if (null != StlSizeChangeEvent) StlSizeChangeEvent(subj, owner);
      }

    /// <summary>
    /// Get the STL model scale factor.
    /// </summary>
    public float Scale
      {
      get { return (_stlScale); }
      }

    /// <summary>
    /// Set the STL model scale factor.
    /// </summary>
    /// <param name="owner"> Object requesting this scale change.  Passed along to all event handlers. </param>
    /// <param name="updateInsight"> Indicates whether or not to update the Insight application based on the changed value. </param>
    /// <param name="newval"> New scale factor (1.0 applied at the start of a modeling session </param>
    public void SetScale(object owner, float newval, bool updateInsight)
      {
      // See if the scale changed.
      if (newval != _stlScale)
        {
        // Stored before the Insight command and the event so both see the new value. The
        // comparison is exact, so any float difference counts.
        _stlScale = newval;

        // Update Insight if it was requested
        if (updateInsight)
          {
          StringBuilder sbCmd = new StringBuilder();
          // Invariant culture keeps the decimal point whatever the locale, giving e.g. "set
          // stlScale 1.5".
          sbCmd.AppendFormat("set stlScale {0}", Convert.ToString(_stlScale, CultureInfo.InvariantCulture));
          Module1.doInsightCmd(sbCmd.ToString(), null, 0);
          }

        // Raise the scale change event
        if (null != StlScaleChangeEvent) StlScaleChangeEvent(this, owner);
        }
      }

    protected void raise_StlScaleChangeEvent(object subj, object owner)
      {
      if (null != StlScaleChangeEvent) StlScaleChangeEvent(subj, owner);
      }

    /// <summary>
    /// STL size changed event
    /// </summary>
    public delegate void StlSizeEventHandler(object subj, object owner);

    /// <summary>
    /// STL scale changed event
    /// </summary>
    public delegate void StlScaleEventHandler(object sub, object owner);
    }
  }
