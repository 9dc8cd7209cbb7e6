/*
 * Keeps e-mail recipients in a SortedList keyed by address, so entries stay ordered by address and
 * can be reached by key or by position. The typed wrappers cast the stored objects back to
 * EMailRecipient.
 */
using System;
using System.Collections;
using System.Text;

namespace ModelServerTypes
{
    [Serializable]
    public class EMailRecipients : SortedList
	{
        public EMailRecipients()
        {
        }

        public void Add(EMailRecipient objRecipient)
        {
            // SortedList.Add throws ArgumentException if the address is already a key, so each
            // address is stored at most once.
            Add(objRecipient.Address, objRecipient);
        }

        public EMailRecipient this[string sAddress]
        {
            // An unknown address gives index -1, so both the getter and the setter throw
            // ArgumentOutOfRangeException instead of returning null.
            get { return GetByIndex(IndexOfAddress(sAddress)); }
            set { SetByIndex(IndexOfAddress(sAddress), value); }
        }

		public bool ContainsAddress(String sAddress)
		{
			return Contains(sAddress);
		}

        public bool ContainsIgnoreCase(String sAddress)
        {
            bool bRval = false;

            foreach (String sValue in this.Keys)
            {
                // The third argument makes the match ignore case, so "A@x" finds a stored "a@x",
                // which the exact key lookup in ContainsAddress would not.
                if (String.Compare(sAddress, sValue, true) == 0)
                {
                    bRval = true;
                }
            }
            return bRval;
        }

        public EMailRecipient GetByIndex(int index)
        {
            return (EMailRecipient)base.GetByIndex(index);
        }

        public string GetAddress(int index)
        {
            return (string)base.GetKey(index);
        }

        public int IndexOfAddress(string sAddress)
        {
            return IndexOfKey(sAddress);
        }

        public void Remove(string sAddress)
        {
            base.Remove(sAddress);
        }

		public override string ToString()
		{
			StringBuilder sbRval = new StringBuilder();

            for (int nIdx=0; nIdx<this.Count; nIdx++)
            {
                // Each entry becomes one line, such as "0 - …\n1 - …\n"; an empty list yields an
                // empty string.
                sbRval.AppendFormat("{0} - {1}\n", nIdx.ToString(), this.GetByIndex(nIdx).ToString());
            }

			return sbRval.ToString();
		}
	}
}
