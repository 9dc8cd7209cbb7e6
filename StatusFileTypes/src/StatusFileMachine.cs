/*
 * Wraps one named machine section of the status text. The constructor has the base class parse the
 * body's keyword values and keeps the section name, which ToString and XmlNodeName use. Machine
 * values are not retyped, so the schema and content are written with no date-time or float keyword
 * lists.
 */
using System;
using System.Text;
using System.IO;

using StatusFileTypes;

namespace StatusFileTypes
{
    //----------------------------------------------------------------------
    // StatusFileMachine
    // 
    // A holder for machine status.
    public class StatusFileMachine : StatusFileObject
    {
        private string _name;

        public StatusFileMachine(string objName, string objBody)
            : base(objBody)
        {
            // Becomes true once parsing and the name assignment finish, so base.Dispose(true) runs
            // only when the constructor fails partway.
            bool need_dispose = false;

            try
            {
                ParseKeywordValues();
                _name = objName;

                need_dispose = true;
            }
            finally
            {
                if (!need_dispose)
                {
                    base.Dispose(true);
                }
            }

        }

        private void clear()
        {
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(string.Format("machineStatus({0})", _name));
            sb.AppendLine(base.ToString());
            return sb.ToString();
        }

        /// <summary>
        /// Left empty, so machine values stay as the raw strings from the status text.
        /// </summary>
        public override void ValidateTypedData(string DisplayUnits)
        {

        }

        public override void WriteXmlSchema(StreamWriter iostream)
        {
            DumpSchema(_keys, null, null, null, null, iostream);
        }
        public override void WriteXmlContent(string sElement, StreamWriter iostream)
        {
            DumpXmlContent(sElement, _keys, null, null, null, null, iostream);
        }

        public string XmlNodeName
        {
            get
            {
                // A name equal to this literal in any letter case is returned with one fixed
                // capitalization; every other name passes through unchanged.
                if (_name.ToLower().Equals("mariner"))
                {
                    return "Mariner";
                }
                else
                {
                    return _name;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

    }
}
