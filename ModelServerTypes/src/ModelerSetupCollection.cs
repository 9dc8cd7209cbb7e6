using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;

namespace ModelServerTypes
{
	/// <summary>
	/// Loads the modeler setup file into a list keyed by modeler name. Each line holds name,
	/// internal model, IP address, location, UDN and materials, the layout SaveModelerList writes
	/// back.
	/// </summary>
	[Serializable]
	public class ModelerSetupCollection : IDisposable, IDeserializationCallback
	{
		/// <summary>
		/// Counts constructions over all instances; _inst keeps this object's number for the trace
		/// lines only.
		/// </summary>
		private static int	_numinst = 0;
		private int _inst = 0;

		[NonSerialized]
		private System.Diagnostics.TraceSource _trace;

		private ModelersByName _modelerList;
		bool _disposed;
		/// <summary>
		/// Held around reading and rewriting the file. It is unnamed and made per object, so it
		/// orders file access only among calls on this instance.
		/// </summary>
		private Mutex _mutModelerFile;

        #region Accessors

        public ModelersByName ModelerList
        {
            get { return _modelerList; }
        }

        #endregion

        #region Public Methods

        public ModelerSetupCollection(string sModelerSetupFilename)
		{
			_numinst += 1;
			_inst = _numinst;
			_trace = new System.Diagnostics.TraceSource("TraceMSStatus", System.Diagnostics.SourceLevels.Error);
			_disposed = false;
			_mutModelerFile = new Mutex();

			int nThreadID = System.Threading.Thread.CurrentThread.ManagedThreadId;
			MSTrace.WriteLine(_trace, System.Diagnostics.TraceEventType.Verbose,
						string.Format("MSTypes: [{0}] ModelerSetupCollection.ModelerSetupCollection() constructor # {1}", Convert.ToString(nThreadID), Convert.ToString(_inst)));

            _modelerList = new ModelersByName();
            // Read errors are traced, not thrown, so an unreadable file leaves the list empty.
            pvtDoPopulate(sModelerSetupFilename);
		}

		// Override the destructor to get a little debug support out of it at the moment
		~ModelerSetupCollection()
		{
			int nThreadID = System.Threading.Thread.CurrentThread.ManagedThreadId;
			MSTrace.WriteLine(_trace, System.Diagnostics.TraceEventType.Verbose,
				string.Format("MSTypes: [{0}] ModelerSetupCollection.ModelerSetupCollection() destructor #{1}", Convert.ToString(nThreadID), Convert.ToString(_inst)));
			Dispose(false);
		}

		/// <summary>
		/// _trace is not serialized, so it is rebuilt here.
		/// </summary>
		void IDeserializationCallback.OnDeserialization(Object sender)
		{
			_trace = new System.Diagnostics.TraceSource("TraceMSStatus", System.Diagnostics.SourceLevels.Error);
		}

		public override String ToString()
		{
            return _modelerList.ToString();
		}

        public void Dispose()
		{
			int nThreadID = System.Threading.Thread.CurrentThread.ManagedThreadId;
			MSTrace.WriteLine(_trace, System.Diagnostics.TraceEventType.Verbose,
				string.Format("MSTypes: [{0}] ModelerSetupCollection.Dispose", Convert.ToString(nThreadID)));
			Dispose(true);
		}

        public void Dispose(bool disposing)
		{
			int nThreadID = System.Threading.Thread.CurrentThread.ManagedThreadId;
			// _disposed is set on every call; only a call made while it is still false, with
			// disposing true, clears the list.
			if (!_disposed)
				if (disposing)
				{
					MSTrace.WriteLine(_trace, System.Diagnostics.TraceEventType.Verbose,
						string.Format("MSTypes: [{0}] ModelerSetupCollection.Dispose(bool), disposing=true", Convert.ToString(nThreadID)));
					_modelerList.Clear();
				}
				else
				{
					MSTrace.WriteLine(_trace, System.Diagnostics.TraceEventType.Verbose,
						string.Format("MSTypes: [{0}] ModelerSetupCollection.Dispose(bool), disposing=false", Convert.ToString(nThreadID)));
				};
                _disposed = true;
        }

        public IList ModelersIList
        {
            get { return _modelerList.GetValueList(); }
        }

        public void Repopulate(string sModelerSetupFilename)
        {
            // If the file cannot be read, the list stays empty or holds only the lines read before
            // the failure.
            _modelerList.Clear();
            pvtDoPopulate(sModelerSetupFilename);
        }

        #endregion

	    #region Private Methods

		// Parse a line from the _modelerSetupFilename file into an ArrayList
		private ArrayList ParseModelerSetupLine(string sLine, int nMaxTokens)
		{
			ArrayList alRval = new ArrayList(nMaxTokens);

			string wInput = sLine;

			// This code relies on the line being well-formed.

			for ( int nIdx=0; nIdx<nMaxTokens; nIdx++)
			{
				String sToken = "";
				if (wInput.Length > 0)
				{
					if (wInput.StartsWith("{") || wInput.StartsWith("\""))
					{
						int nTermLoc;
						String sTerm;
                        if (wInput.StartsWith("{"))
                        {
                            sTerm = "}";
                        }
                        else
                        {
                            sTerm = "\"";
                        }
						// The first closing mark ends the token, so braces do not nest and "{}"
						// gives "". Without one, ArgumentException is thrown.
						nTermLoc = wInput.IndexOf(sTerm, 1);
						if (nTermLoc >= 1)
						{
							sToken = wInput.Substring(1, nTermLoc-1);
							wInput = wInput.Substring(nTermLoc+1, wInput.Length-(nTermLoc+1));
							// Only one space after a closing mark is dropped; with two, the next
							// token starts with a space and takes the rest of the line.
							if (wInput.StartsWith(" ") && wInput.Length>1)
							{						
								wInput = wInput.Substring(1, wInput.Length-1);
							}
						}
						else
						{
							StringBuilder sbMsg = new StringBuilder();
							sbMsg.AppendFormat("Mismatched [{0}] parsing modeler setup line: [{1}]", sTerm, sLine);
							throw new System.ArgumentException(sbMsg.ToString());
						}
				}
				else
				{
					int nTermLoc;
					// This is a true space-delimited token; we need to split on the next space
					nTermLoc = wInput.IndexOf(" ");
					if (nTermLoc >= 1)
					{
						sToken = wInput.Substring(0, nTermLoc);
						wInput = wInput.Substring(nTermLoc+1, wInput.Length-(nTermLoc+1));
						// With the split this drops up to two spaces after a bare token; with
						// three, the rest of the line becomes one token.
						if (wInput.StartsWith(" ") && wInput.Length>1)
						{						
							wInput = wInput.Substring(1, wInput.Length-1);
						}
					}
					else
					{
						// Take whatever we were left with.
						sToken = wInput;
						wInput = "";
					}
				}
				}
				alRval.Add(sToken);
			}

			return alRval;
		}

        private void pvtDoPopulate(string sModelerSetupFilename)
        {
		    FileStream   fsModelers = null;
		    StreamReader srModelerSetupFile = null;

		    _mutModelerFile.WaitOne();
		    try
		    {
			    fsModelers = new FileStream(sModelerSetupFilename, FileMode.Open, FileAccess.Read);
			    srModelerSetupFile = new StreamReader(fsModelers);

			    while (srModelerSetupFile.Peek() >= 0)
			    {
				    String sLine = srModelerSetupFile.ReadLine();

				    if (sLine.Length >= 5)
				    {
				        ArrayList alParse = this.ParseModelerSetupLine(sLine, 6);

                        // With six requested, ParseModelerSetupLine always returns six entries, so
                        // absent trailing fields arrive as "".
                        if (alParse.Count >= 3)
                        {
                            Modeler objNew = new Modeler();

                            objNew.Name = (string)alParse[0];
                            objNew.InternalModel = (string)alParse[1];
                            objNew.IPAddress = (string)alParse[2];
                            if (alParse.Count >= 5)
                            {
                                objNew.Location = (string)alParse[3];
                                objNew.UDN = (string)alParse[4];
                            }
                            else
                            {
                                objNew.Location = "";
                                objNew.UDN = "";
                            }
                            if (alParse.Count >= 6)
                            {
                                objNew.Materials = (string)alParse[5];
                            }
                            // A name already in the list makes Add throw; the catch below then
                            // stops reading, keeping the entries added so far.
                            if (objNew.Name.Length > 0 && objNew.IPAddress.Length > 0)
                            {
                                _modelerList.Add(objNew);
                            }
                        }
                    }
                }

		    }
		    catch(Exception msexc)
		    {
			    MSTrace.WriteLine(_trace, System.Diagnostics.TraceEventType.Error,
				    string.Format("MSTypes: suppressed exception in ModelerSetupCollection.pvtDoPopulate: [{0}]", msexc.ToString() ));
		    }
		    finally
		    {
			    if (srModelerSetupFile != null)
			    {
				    srModelerSetupFile.Close();
			    }
			    if (fsModelers != null)
			    {
				    fsModelers.Close();
			    }
			    _mutModelerFile.ReleaseMutex();
            }
        }

        public void MergeFrom(ModelerSetupCollection mergeSource)
        {
            // Existing names win: a source entry is added only when its name is not yet here.
            for (int nIdx=0; nIdx<mergeSource.ModelerList.Count ; nIdx++)
            {
                Modeler objMerger = mergeSource.ModelerList.GetByIndex(nIdx);
                if ( ! this._modelerList.ContainsName(objMerger.Name))
                {
                    _modelerList.Add(objMerger);
                }
            }
        }

		public void SaveModelerList(string sModelerSetupFilename)
		{
			int nThreadID = System.Threading.Thread.CurrentThread.ManagedThreadId;
			MSTrace.WriteLine(_trace, System.Diagnostics.TraceEventType.Information,
				string.Format("MSTypes: [{0}] ModelerSetupCollection.SaveModelerList", Convert.ToString(nThreadID)));

			FileStream		fs = null;
			StreamWriter	sw = null;

			_mutModelerFile.WaitOne();
			try
			{
				MSTrace.WriteLine(_trace, System.Diagnostics.TraceEventType.Information, string.Format("  Attempting to rewrite file [{0}]", sModelerSetupFilename));
				// FileMode.Create truncates the file first, so an exception while writing leaves a
				// partial file; exceptions reach the caller.
				fs = new FileStream(sModelerSetupFilename, FileMode.Create);
				sw = new StreamWriter(fs);
				for (int nIdx=0; nIdx<_modelerList.Count; nIdx++)
				{
					Modeler objEntry = _modelerList.GetByIndex(nIdx);
					MSTrace.WriteLine(_trace, System.Diagnostics.TraceEventType.Information, string.Format("  writing modeler {0}", objEntry.Name));
					// Name, location, UDN and materials are braced so spaces survive a reload;
					// model and address are bare and end at a space when read back.
					string sLine = string.Format("{{{0}}} {1} {2} {{{3}}} {{{4}}} {{{5}}}",	objEntry.Name,
																							objEntry.InternalModel,
																							objEntry.IPAddress,
																							objEntry.Location,
																							objEntry.UDN,
																							objEntry.Materials);
					sw.WriteLine(sLine);
				}

			}
			finally
			{
				if (sw != null)
				{
					sw.Close();
				}
				if (fs != null)
				{
					fs.Close();
				}
				_mutModelerFile.ReleaseMutex();
			}
		}

		#endregion
	}
}
