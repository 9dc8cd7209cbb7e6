using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.IO;

namespace StatusFileTypes
{
	/// <summary>
	/// Disconnected is returned for a zero-length status file or a modeler type outside the
	/// restrict list.
	/// </summary>
	public enum StsFileStatus { Success, Disconnected, ParsingError };
		
	/// <summary>
	/// Class defined to read and parse a status file.  The class is instantiate
	/// with the status file and the Parse method is called to parse the file.  Once
	/// parsed, access to the file data is available through properties with units
	/// converted to the units that MS NEW Online is operating in.
	/// </summary>
	public class StatusFileReader: IDisposable
	{
		string						_statusFile;
		StreamReader				_sr;
		ArrayList					_objArray;
		string						_modelerTypes;
		//Various Status File Object Types
		StatusFileGeneral			_generalObj;
		StatusFileCassette			_cassetteObj;
		StatusFilePreviousJob		_previousJobObj;
		StatusFileCurrentJob		_currentJobObj;
		StatusFileQueue				_queueObj;
		StatusFileMachine			_machineObj;
		StatusFileExtracted			_extractedObj;

		/// <summary>
		/// Create a StatusFileReader instance given the status file.  The file is not
		/// parsed until the Parse method is called.
		/// </summary>
		/// <param name="sFile">Full file path to the status file to parse</param>
		public StatusFileReader(string sFile)
		{
			// Throws rather than leaving an unusable reader when the path is empty or the file is
			// missing.
			if(sFile.Length > 0 && File.Exists(sFile))
			{
				_statusFile = sFile;
				_sr = new StreamReader(sFile);
				
				bool bEncodingCP1252 = false;
				// Sniffs at most the first 10 lines for the case-sensitive text "quantum" to
				// choose windows-1252 over UTF-8. Because those lines are consumed, the file is
				// reopened below so parsing starts at the beginning.
				for(int ii = 0; ii < 10; ii++)
				{
					string line = _sr.ReadLine();
					if(line == null)
						break;
					if(line.IndexOf("quantum") >= 0)
					{
						bEncodingCP1252 = true;
						break;
					}
				}

				_sr.Close();
				_sr.Dispose();

				if(bEncodingCP1252)
					_sr = new StreamReader(_statusFile, Encoding.GetEncoding("windows-1252"));
				else
					_sr = new StreamReader(_statusFile, Encoding.UTF8);

				_objArray = new ArrayList();
				_modelerTypes = "";
			}
			else
				throw new Exception(string.Format("MSNEW: StatusFileReader: Status File does not exist: [{0}]", sFile));
		}

		/// <summary>
		/// Finalizer for the class.  The input file is only released through Dispose.
		/// </summary>
		~StatusFileReader()
		{
			// Passes false so Cleanup is not called from the finalizer; the reader is released
			// only through Dispose.
			Dispose(false);
		}

		/// <summary>
		/// Read and parse the status file.  As status file objects are parsed, their
		/// instances are created and the data saved.
		/// </summary>
		/// <returns>A StsFileStatus enum defined to Success, Disconnected, or ParsingError</returns>
		public StsFileStatus Parse()
		{
			StsFileStatus status = StsFileStatus.Success;

			// An empty file is reported as Disconnected before any parsing.
			FileInfo fi = new FileInfo(_statusFile);
			if(fi.Length == 0)
				return StsFileStatus.Disconnected;

			StatusFileObjectFactory objFactory = new StatusFileObjectFactory(_sr);
			StatusFileObject statFileObj;

			// Reset so the first object of each type in this parse is the one kept.
			_generalObj = null;
			_cassetteObj = null;
			_previousJobObj = null;
			_currentJobObj = null;
			_queueObj = null;

			try
			{
				while(!objFactory.Done())
				{
					statFileObj = objFactory.GetNextObject();
					if(statFileObj != null)
					{
						_objArray.Add(statFileObj);

						string objType = statFileObj.GetType().ToString();
						// Only the first object of each type is kept. A repeated or unknown type
						// sets ParsingError, but reading continues and the object stays in
						// _objArray.
						if(objType.Equals("StatusFileTypes.StatusFileGeneral") && _generalObj == null)
							_generalObj = (StatusFileGeneral) statFileObj;
						else if(objType.Equals("StatusFileTypes.StatusFileCassette") && _cassetteObj == null)
							_cassetteObj = (StatusFileCassette) statFileObj;
						else if(objType.Equals("StatusFileTypes.StatusFilePreviousJob") && _previousJobObj == null)
							_previousJobObj = (StatusFilePreviousJob) statFileObj;
						else if(objType.Equals("StatusFileTypes.StatusFileCurrentJob") && _currentJobObj == null)
							_currentJobObj = (StatusFileCurrentJob) statFileObj;
						else if(objType.Equals("StatusFileTypes.StatusFileQueue") && _queueObj == null)
							_queueObj = (StatusFileQueue) statFileObj;
						else if(objType.Equals("StatusFileTypes.StatusFileMachine") && _machineObj == null)
							_machineObj = (StatusFileMachine) statFileObj;
						else
							status = StsFileStatus.ParsingError;
					}
				}

				//Make sure all necessary types are present.  This is needed incase the status file not completely written
				if(_generalObj == null || _cassetteObj == null || _previousJobObj == null || 
					_currentJobObj == null || _queueObj == null || _machineObj == null)
				{
					// Any required block missing means ParsingError, e.g. for a partly written
					// file.
					status = StsFileStatus.ParsingError;
				}
			}
			catch(Exception e)
			{
				System.Diagnostics.Trace.WriteLine(string.Format("MSNEW: Exception reading status file: [{0}]", e.ToString())); 
				// Objects read before the exception stay in _objArray.
				return StsFileStatus.ParsingError;
			}
			return status;
		}
		
		/// <summary>
		/// Generate an XML output file from the parsed status data matching the XML schema
		/// defined in that method to MS NEW Online.  The XML file is then passed to the NEWONL
		/// for remote status monitoring.
		/// </summary>
		/// <param name="sPath">File path of XML file to produce.</param>
		/// <param name="currentModeler">Name identifying current modeler.</param>
		/// <param name="currentModelerIP">IP Address of current modeler.</param>
		/// <param name="displayUnits">String specifying units to produce data into.</param>
		/// <returns></returns>
		public StsFileStatus SaveXML(string sPath, string currentModeler, string currentModelerIP, string displayUnits)
		{
			StreamWriter sw = null;
			StsFileStatus status = StsFileStatus.Success;

			try
			{
				//Status File does not need to be parsed, ParseStatusFileandSaveXML was used to generate output
				if(_objArray.Count == 0)
				{
					// Parses only when nothing is in _objArray yet. A duplicate or missing block
					// from Parse stops the write here.
					status = Parse();
					if(status != StsFileStatus.Success)
						return status;
				}

				if(_generalObj != null && _cassetteObj != null && 
					_previousJobObj != null && _currentJobObj != null && _queueObj != null && _machineObj != null)
				{
					//Test for Allowed Modeler Types
					//External MSNEW Online apps can specify a CSV list of modeler types to allow
					//e.g. MBXP used by Cleanup Station may supress the Cleanup statusfile 
					//We need to check the modeler type is allowed to process
					if(_modelerTypes != null && _modelerTypes.Length > 0)  
					{
						//Get modeler type
						string modelerType = _generalObj.ValueByName("modelerType");
						// This is a substring test on the whole list, not a per-item CSV match, so
						// any type text found anywhere in the list passes.
						if(_modelerTypes.IndexOf(modelerType) < 0)
						{
							System.Diagnostics.Trace.WriteLine(string.Format("MSNEW: Disconnected due to unknown modeler type: {0}", modelerType));
							return StsFileStatus.Disconnected;
						}
					}

					// Created only after the restriction check passes, and added to _objArray so
					// ValidateTypedData also formats it.
					_extractedObj = new StatusFileExtracted(_generalObj, _cassetteObj, _previousJobObj, _currentJobObj, _queueObj, _machineObj);
					_objArray.Add(_extractedObj);//Add the new ExtractedStatusObj to the list

					//assign Modeler to I/O
					status = _extractedObj.PopulateKeys(currentModeler, currentModelerIP);
					if(status != StsFileStatus.Success)
						return status;

					//Assign Modeler to Queue
					status = _queueObj.PopulateQueue(_generalObj, _extractedObj, _currentJobObj);
					if(status != StsFileStatus.Success)
						return status;
					
					//Validate all values against schema
					//For every object in the Array call ValidateTypedData
					//Need to call validate before writing the XML data
					foreach(StatusFileObject obj in _objArray)
						obj.ValidateTypedData(displayUnits.ToLower());

					//Create the output file path and name
					sw = new StreamWriter(sPath, false, Encoding.UTF8);
						
					// The inline schema sits inside the Status root; choice with maxOccurs
					// unbounded lets the content elements follow in any order.
					sw.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
					sw.WriteLine("<Status>");

					//Write the ExtractedStatus feedback into tags as part of the schema
					sw.WriteLine("<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">");
					sw.WriteLine("<xs:element name=\"Status\">");
					sw.WriteLine("<xs:complexType>");
					sw.WriteLine("<xs:choice maxOccurs=\"unbounded\">");

					sw.WriteLine("<xs:element name=\"ExtractedStatus\">");
					sw.WriteLine("<xs:complexType>");
					_extractedObj.WriteXmlSchema(sw);
					sw.WriteLine("</xs:complexType>");
					sw.WriteLine("</xs:element>");

					sw.WriteLine("<xs:element name=\"General\">");
					sw.WriteLine("<xs:complexType>");
					_generalObj.WriteXmlSchema(sw);
					sw.WriteLine("</xs:complexType>");
					sw.WriteLine("</xs:element>");

					sw.WriteLine(string.Format("<xs:element name=\"{0}\">", _machineObj.XmlNodeName));
					sw.WriteLine("<xs:complexType>");
					_machineObj.WriteXmlSchema(sw);
					sw.WriteLine("</xs:complexType>");
					sw.WriteLine("</xs:element>");

					sw.WriteLine("<xs:element name=\"Cassettes\">");
					sw.WriteLine("<xs:complexType>");
					sw.WriteLine("<xs:sequence>");
					//Only have 1 child at any given time not multiple
					sw.WriteLine("<xs:element name=\"Cassette\">");
					sw.WriteLine("<xs:complexType>");
					_cassetteObj.WriteXmlSchema(sw);
					sw.WriteLine("</xs:complexType>");
					sw.WriteLine("</xs:element>");
					sw.WriteLine("</xs:sequence>");
					sw.WriteLine("</xs:complexType>");
					sw.WriteLine("</xs:element>");

					sw.WriteLine("<xs:element name=\"MachineStatusCurrentJob\">");  
					sw.WriteLine("<xs:complexType>");
					_currentJobObj.WriteXmlSchema(sw);
					sw.WriteLine("</xs:complexType>");
					sw.WriteLine("</xs:element>");
					
					sw.WriteLine("<xs:element name=\"MachineStatusPreviousJob\">");  
					sw.WriteLine("<xs:complexType>");
					_previousJobObj.WriteXmlSchema(sw);
					sw.WriteLine("</xs:complexType>");
					sw.WriteLine("</xs:element>");
					
					sw.WriteLine("<xs:element name=\"Queue\">");
					sw.WriteLine("<xs:complexType>");
					sw.WriteLine("<xs:sequence>");
					sw.WriteLine("<xs:element name=\"QueueItem\">");
					sw.WriteLine("<xs:complexType>");
					_queueObj.WriteXmlSchema(sw);
					sw.WriteLine("</xs:complexType>");
					sw.WriteLine("</xs:element>");
					sw.WriteLine("</xs:sequence>");
					sw.WriteLine("</xs:complexType>");
					sw.WriteLine("</xs:element>");
					
					sw.WriteLine("</xs:choice>");
					sw.WriteLine("</xs:complexType>");
					sw.WriteLine("</xs:element>");

					sw.WriteLine("</xs:schema>");
							
					//Write content
					_extractedObj.WriteXmlContent("ExtractedStatus", sw);
					_generalObj.WriteXmlContent("General", sw);
					_machineObj.WriteXmlContent(_machineObj.XmlNodeName, sw);
					_cassetteObj.WriteXmlContent("Cassettes", sw);
					_currentJobObj.WriteXmlContent("MachineStatusCurrentJob", sw);
					_previousJobObj.WriteXmlContent("MachineStatusPreviousJob", sw);
					_queueObj.WriteXmlContent("Queue", sw);

					sw.WriteLine("</Status>");
				}
				else
					return StsFileStatus.ParsingError;
			}
			catch(Exception e)
			{
				System.Diagnostics.Debug.WriteLine(string.Format("MSNEW: Exception in StatusFileReader.SaveXML. [{0}]", e.ToString()));
				return StsFileStatus.ParsingError;
			}
			finally
			{
				// Closing in finally releases the file on every return path; a partly written file
				// stays on disk after an exception.
				if(sw != null)
					sw.Close();
			}
			return status;
		}

		public string ModelerRestrictList
		{
			// A list of allowed modeler types. Null or empty disables the check in SaveXML.
			set{_modelerTypes = value;}
		}

		/// <summary>
		/// Return a string output representing the parsed space seperated data within
		/// the status file.  This method is typically used for debugging help.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();

			foreach(StatusFileObject obj in _objArray)
			{
				if(obj != null)
					sb.AppendLine(obj.ToString());
			}
			
			return sb.ToString();
		}

		/// <summary>
		/// Cleanup all local object references and close the input file.
		/// </summary>
		protected void Cleanup()
		{
			// Closes the input file opened in the constructor.
			if(_sr != null)
			{
				_sr.Close();
				_sr.Dispose();
			}

			if(_objArray != null)
			{
				IDisposable disposableArray = _objArray as IDisposable;
				if(disposableArray != null)
					disposableArray.Dispose();
			}
		}

		#region IDisposable Members

		/// <summary>
		/// Dispose of the class instance.  When called with true the input file is
		/// closed and local references are released.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
			if(disposing)
				Cleanup();
		}
		
		#endregion

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
