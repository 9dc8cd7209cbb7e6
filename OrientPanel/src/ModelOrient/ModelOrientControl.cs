using System;
using System.Windows.Forms;

namespace ModelOrient
{
    /// <summary>
    /// The automatic orientation panel of the orient screen. OrientPanelControl
    /// shows it while the model is being oriented and clears its results
    /// (ResultsEnabled = 0) when an STL is opened or closed.
    /// </summary>
    public class ModelOrientControl : System.Windows.Forms.UserControl
    {
        private int _resultsEnabled;

        public ModelOrientControl()
        {
            // Starts at zero, so nothing from an orientation may be applied until a caller sets
            // it.
            _resultsEnabled = 0;
            this.Name = "ModelOrientControl";
        }

        /// <summary>
        /// Non-zero while the results of an automatic orientation may be applied.
        /// </summary>
        public int ResultsEnabled
        {
            get { return _resultsEnabled; }
            set { _resultsEnabled = value; }
        }
    }
}
