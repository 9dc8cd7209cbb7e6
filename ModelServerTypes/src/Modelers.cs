/*
 * Holds Modeler objects in a SortedList keyed and ordered by UDN, with typed wrappers for lookup
 * by UDN or by position.
 */
using System;
using System.Collections;
using System.Text;

namespace ModelServerTypes
{
    public class Modelers : SortedList
	{
        public Modelers()
        {
        }

        public void Add(Modeler objModeler)
        {
            // Adding a modeler whose UDN is already present makes SortedList throw
            // ArgumentException.
            Add(objModeler.UDN, objModeler);
        }

        public Modeler this[string sUDN]
        {
            // An absent UDN yields index -1, which makes both accessors throw
            // ArgumentOutOfRangeException, so check ContainsUDN first.
            get { return GetByIndex(IndexOfUDN(sUDN)); }
            set { SetByIndex(IndexOfUDN(sUDN), value); }
        }

		public bool ContainsUDN(String sUDN)
		{
			return Contains(sUDN);
		}


        public Modeler GetByIndex(int index)
        {
            return (Modeler)base.GetByIndex(index);
        }

        public string GetUDN(int index)
        {
            return (string)base.GetKey(index);
        }

		public int IndexOfUDN(string sUDN)
		{
			return IndexOfKey(sUDN);
		}

        public void Remove(string sUDN)
        {
            base.Remove(sUDN);
        }

		public override string ToString()
		{
			StringBuilder sbRval = new StringBuilder();

            for (int nIdx=0; nIdx<this.Count; nIdx++)
            {
                sbRval.AppendFormat("{0} - {1}\n", nIdx.ToString(), this.GetByIndex(nIdx).ToString());
            }

			return sbRval.ToString();
		}
	}
}
