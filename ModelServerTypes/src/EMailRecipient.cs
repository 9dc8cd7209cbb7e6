using System;

namespace ModelServerTypes
{
    // One address of the remote notification list (EMailRecipients keys it by Address).
    [Serializable]
    public class EMailRecipient
    {
        private string _sAddress;
        private bool _bEnabled;

        public EMailRecipient(string sAddress, bool bEnabled)
        {
            _sAddress = sAddress;
            _bEnabled = bEnabled;
        }

        public string Address
        {
            get { return _sAddress; }
        }

        /// <summary>
        /// Produces the address followed by the flag in brackets, which bool.ToString prints as
        /// True or False.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} ({1})", _sAddress, _bEnabled.ToString());
        }
    }
}
