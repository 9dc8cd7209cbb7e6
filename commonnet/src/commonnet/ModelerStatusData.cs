using System;
using System.IO;
using System.Data;          // For xml reading
using System.Diagnostics;
using System.Xml;

namespace commonnet
  {
	/// <summary>
	/// Container class that holds information about the current modeler status.
	/// </summary>
	public class ModelerStatusData
	  {
	  // ModelerStatusData member variables.
	  private DataSet _dataSet;							// Real time status data in a dataset

    public event ModelerStatusDataEventHandler ModelerStatusDataChangeEvent;

    /// <summary>
    /// Constructor.
    /// </summary>
		public ModelerStatusData()
		  {
      // ModelerStatusData member variable initialization
			_dataSet = new DataSet("Status");
		  }

    /// <summary>
    /// Gets a reference to the status dataset containing the current modeler status. Returns an empty dataset if a modeler is not present.
    /// </summary>
    public DataSet DataSet
      {
      get { return (_dataSet); }
      }

    /// <summary>
    /// Sets the modeler status utilizing the status XML stream from the modeler and stuffs it into a dataset container.
    /// </summary>
    /// <param name="owner"> Object requesting this status change.  Passed along to all event handlers. </param>
    /// <param name="xmlstream"> Pointer to the modeler status XML stream (received from the modeler) </param>
    /// <returns> True if successful, false otherwise. </returns>
		public bool SetDataSetFromXMLStream(object owner, Stream xmlstream)
		  {
		  bool result = false;

		  if (null != xmlstream)
			  {
			  try
				  {
				  // A new dataset is built on every call, so no tables or schema from the previous
				  // stream carry over. Callers that kept the old DataSet reference still hold the
				  // old object.
				  _dataSet = new DataSet("Status");

				  // Read the status XML without processing DTDs or resolving external entities
				  XmlReaderSettings settings = new XmlReaderSettings();
				  // With DTDs prohibited, a stream that contains a DOCTYPE throws inside ReadXml.
				  // That lands in the catch below and leaves an empty dataset.
				  settings.DtdProcessing = DtdProcessing.Prohibit;
				  settings.XmlResolver = null;
				  using (XmlReader reader = XmlReader.Create(xmlstream, settings))
					  {
					  _dataSet.ReadXml(reader, XmlReadMode.Auto);
					  }
				  result = true;

				  // This is raised only after a complete read. If a handler throws here, the catch
				  // below clears the dataset and raises the event a second time.
				  raise_ModelerStatusDataChangeEvent(this, owner);
				  }
			  catch (Exception e)
				  {
          Debug.WriteLine(String.Format("** Excep in ModelerStatusData.SetDataSetFromXMLStream - xml to dataset error. [{0}]", e.Message));
          Debug.WriteLine(e.ToString());
          // Throws away anything read into the new dataset before the error, so listeners see an
          // empty status, the same as after ClearDataSet.
          _dataSet.Clear();

				  raise_ModelerStatusDataChangeEvent(this, owner);
				  }
			  }

		  return (result);
		  }

    /// <summary>
    /// Clear the status dataset to indicate no modeler is present.
    /// </summary>
    /// <param name="owner"> Object requesting this status clear.  Passed along to all event handlers. </param>
		public void ClearDataSet(object owner)
		  {
		  _dataSet.Clear();
		  if (null != ModelerStatusDataChangeEvent) ModelerStatusDataChangeEvent(this, owner);
		  }

    protected void raise_ModelerStatusDataChangeEvent(object subj, object owner)
      {
      if (null != ModelerStatusDataChangeEvent) ModelerStatusDataChangeEvent(subj, owner);
      }

    /// <summary>
    /// Modeler status data changed event
    /// </summary>
    public delegate void ModelerStatusDataEventHandler(object subj, object owner);
	  }
  }
