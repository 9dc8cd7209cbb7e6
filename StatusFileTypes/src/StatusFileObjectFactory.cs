/*
 * Splits the whole status text into its sections and turns each section into a typed status
 * object. The constructor reads the stream to its end and runs one regular expression over it,
 * keeping the matches and an index into them. GetNextObject then hands out one object per match in
 * file order, and Done tells the caller whether any remain. Callers should check Done before each
 * GetNextObject, because asking past the last match throws.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Text.RegularExpressions;

using StatusFileTypes;

namespace StatusFileTypes
{
    //----------------------------------------------------------------------
    // StatusFileObjectFactory
    //
    // StatusFileReader converts machine.status to zero or more
    // StatusFileObjects.
    // 
    
    public class StatusFileObjectFactory : IDisposable
    {
        private StreamReader _sr;
        private string _sStatusFull;
        private MatchCollection _matches;
        /// <summary>
        /// Index of the next match to hand out; it only grows, so each section is returned once.
        /// </summary>
        private int _matchNdx;

        /**
         * Create from generalStatus.
         */
        public StatusFileObjectFactory(StreamReader sr)
        {
            try
            {
                _sr = sr;
                _sStatusFull = sr.ReadToEnd();

                // Matches "set machineStatus(name) { body }" followed by ";". The lazy body stops
                // at the first ";" preceded by "}", whitespace or "*", so for "set
                // machineStatus(queue) { a };" ArrayName is "queue" and ArrayBody is " a ". A body
                // that itself contains such a pair ends there.
                string j = @"[\s]*set[\s]+machineStatus\((?<ArrayName>(\w)+)\)[\s]+[{](?<ArrayBody>([\s\w\S\p{P}\p{M}]*?))[}\s*][;]";

                Regex rx = new Regex(j, RegexOptions.CultureInvariant | RegexOptions.Multiline);
                _matches = rx.Matches(_sStatusFull);
                _matchNdx = 0;

            }
            catch (Exception e)
            {
                // Logs the failure to the debug output and rethrows, so a failed read or regex
                // still reaches the caller.
                Debug.WriteLine(string.Format("MSNEW: Exception in StatusFileObjectFactory c'tor: [{0}]", e.ToString()));
                throw e;
            }
        }

        
        //----------------------------------------------------------------------
        // GetNextObject

        public StatusFileObject GetNextObject()
        {

            StatusFileObject statObj;
            string arrayname;
            string arraybody;
            Match match;

            // The index advances before the match is examined, so a match that yields no object is
            // skipped and never revisited.
            for (; _matchNdx < _matches.Count; )
            {
                match = _matches[_matchNdx++];
                
                if (match.Length > 0)
                {
                    arrayname = match.Groups["ArrayName"].Value;
                    arraybody = match.Groups["ArrayBody"].Value;


                    // Names are compared exactly and case-sensitively; five known names map to
                    // their own section types, and every other name becomes a machine object
                    // carrying that name.
                    if (arrayname.Equals("general"))
                    {
                        statObj = new StatusFileGeneral(arraybody);
                        return statObj;

                    }
                    else if (arrayname.Equals("cassette"))
                    {
                        statObj = new StatusFileCassette(arraybody);
                        return statObj;

                    }
                    else if (arrayname.Equals("currentJob"))
                    {
                        statObj = new StatusFileCurrentJob(arraybody);
                        return statObj;

                    }
                    else if (arrayname.Equals("previousJob"))
                    {
                        statObj = new StatusFilePreviousJob(arraybody);
                        return statObj;

                    }
                    else if (arrayname.Equals("queue"))
                    {
                        statObj = new StatusFileQueue(arraybody);
                        return statObj;

                    }
                    else  // assume it's a machine
                    {
                        statObj = new StatusFileMachine(arrayname, arraybody);
                        return statObj;
                    }
                }

            }
            // Reached once every match is consumed, which is when Done returns true.
            throw new Exception(string.Format("StatusFileObjectFactory: Exception: reached end of file."));
        }

        public bool Done()
        {
            if (_matchNdx < _matches.Count)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only the match collection is handled here; the StreamReader given to the constructor is
        /// not closed, so the caller still owns it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Free other state (managed objects).
                var d = _matches as IDisposable;
                if (d != null) { d.Dispose(); }
            }
        }

        public void Dispose()
        {
            // Dispose of unmanaged resources.
            Dispose(true);

            // Suppress finalization.
            GC.SuppressFinalize(this);
        }


    }

}
