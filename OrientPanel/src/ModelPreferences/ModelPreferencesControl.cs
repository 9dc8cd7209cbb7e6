using System;
using System.Collections;
using System.Windows.Forms;

namespace ModelPreferences
{
    /// <summary>
    /// The manual orientation preferences of the orient screen. OrientPanelControl
    /// shows it while the model is being oriented and forwards the subjects to it.
    /// </summary>
    public class ModelPreferencesControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// It keeps no state of its own, so forwarding subjects to it changes nothing.
        /// </summary>
        public ModelPreferencesControl()
        {
            this.Name = "ModelPreferencesControl";
        }

        // Exports subjects for constructing the current state ModelID: it has none of its own
        public void ExportSubjects(ArrayList subjects)
        {
        }

        // Imports subjects that affect the Model: it uses none of them
        public void ImportSubjects(ArrayList subjects)
        {
        }
    }
}
