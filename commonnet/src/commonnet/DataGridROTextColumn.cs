using System;
using System.Drawing;
using System.Windows.Forms;

namespace commonnet
{
    /// <summary>
    /// Read-only text column; CellSelectMode says what a cell does when it is entered.
    /// </summary>
    public class DataGridROTextColumn : DataGridTextBoxColumn
    {
        private CellSelectMode _cellSelectMode;

        public DataGridROTextColumn()
            : base()
        {
            this.ReadOnly = true;
            // By default, entering a cell shows a read-only edit box.
            _cellSelectMode = CellSelectMode.Default;
        }

        public CellSelectMode CellSelectMode
        {
            get { return _cellSelectMode; }
            set { _cellSelectMode = value; }
        }

        protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string displayText, bool cellIsVisible)
        {
            switch (_cellSelectMode)
            {
                case CellSelectMode.None:
                    // No edit box
                    break;

                case CellSelectMode.SelectRow:
                    // The column may not yet belong to a table style or a grid. In that case
                    // nothing is selected.
                    if (this.DataGridTableStyle != null && this.DataGridTableStyle.DataGrid != null)
                    {
                        // The whole row is selected instead of opening an edit box.
                        this.DataGridTableStyle.DataGrid.Select(rowNum);
                    }
                    break;

                default:
                    // Read-only edit box: the text can be selected and copied
                    base.Edit(source, rowNum, bounds, true, displayText, cellIsVisible);
                    break;
            }
        }
    }
}
