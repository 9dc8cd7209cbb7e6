/*
 * Keeps Modeler objects in a SortedList keyed by their Name, so index order is the name order of
 * the default comparer, with typed wrappers for add, lookup and listing.
 */
using System;
using System.Collections;
using System.Text;

namespace ModelServerTypes
{
    // The modelers of modeler.setup, keyed by modeler name (Modelers keys them by UDN).
    [Serializable]
    public class ModelersByName : SortedList
	{
        public ModelersByName()
        {
        }

        public void Add(Modeler objModeler)
        {
            // The key is the modeler's Name; SortedList.Add throws when that name is already
            // present.
            Add(objModeler.Name, objModeler);
        }

        public Modeler this[string sName]
        {
            // IndexOfName returns -1 for an unknown name, which makes GetByIndex throw
            // ArgumentOutOfRangeException rather than return null.
            get { return GetByIndex(IndexOfName(sName)); }
        }

		public bool ContainsName(String sName)
		{
			return Contains(sName);
		}

        public Modeler GetByIndex(int index)
        {
            return (Modeler)base.GetByIndex(index);
        }

		public int IndexOfName(string sName)
		{
			return IndexOfKey(sName);
		}

		public override string ToString()
		{
			StringBuilder sbRval = new StringBuilder();

            // One line per modeler, such as "0 - " followed by that modeler's ToString and "\n",
            // in name order.
            for (int nIdx=0; nIdx<this.Count; nIdx++)
            {
                sbRval.AppendFormat("{0} - {1}\n", nIdx.ToString(), this.GetByIndex(nIdx).ToString());
            }

			return sbRval.ToString();
		}
	}
}
