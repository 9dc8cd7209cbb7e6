using System;

namespace commonnet
  {
  /// <summary>
  /// Container class that holds the current layer resolution/thickness/slice height data for the current modeler.
  /// </summary>
  public class LayerResolution
    {
    // LayerResolution member variables
    private string _layerResolution;					// The current layer resolution/thickness slice height in inches

    /// <summary>
    /// SetLayerResolution raises this event when the value differs or either side is null, so
    /// setting null raises it every time. Handlers receive this object and the requesting owner.
    /// </summary>
    public event LayerResolutionEventHandler SliceHeightChangeEvent;

    /// <summary>
    /// Constructor
    /// </summary>
    public LayerResolution()
      {
      // ModelerStatusLayerResolution member variable initialization
      _layerResolution = "";
      }

    /// <summary>
    /// Gets a reference to the current layer resolution/thickness/slice height.
    /// </summary>
    public string layerResolution
      {
      // This is an empty string until the first set. It can be null after SetLayerResolution is
      // called with null.
      get { return (_layerResolution); }
      }

    /// <summary>
    /// Set the layer resolution/thickness/slice height.
    /// </summary>
    /// <param name="owner"> Object requesting this layer resolution change.  Passed along to all event handlers. </param>
    /// <param name="newval"> New layer resolution/thickness/slice height in inches. </param>
    public void SetLayerResolution(object owner, string newval)
      {
      // Set layer resolution properties
      if (_layerResolution == null || null == newval || !_layerResolution.Equals(newval))
        {
        // Save the new layer resolution/thickness/slice height in inches.
        _layerResolution = newval;
        // Indicate that a layer resolution/thickness/slice height in inches change occurred
        if (null != SliceHeightChangeEvent) SliceHeightChangeEvent(this, owner);
        }
      }

    /// <summary>
    /// This lets a subclass raise the event with any subject, with no change check.
    /// </summary>
    protected void raise_SliceHeightChangeEvent(object subj, object owner)
      {
      if (null != SliceHeightChangeEvent) SliceHeightChangeEvent(subj, owner);
      }

    /// <summary>
    /// Modeler layer resolution changed event
    /// </summary>
    public delegate void LayerResolutionEventHandler(object subj, object owner);
    }
  }
