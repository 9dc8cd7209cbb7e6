using System;

namespace commonnet
{
    /// <summary>
    /// Container class for the research and development options shared by the panels.
    /// </summary>
    public class RandDOptions
    {
        private bool _allowOverlapDownload;         // Download a pack whose parts overlap
        private bool _allowTClassDownload;          // Download T-class jobs between T-class modelers
        private bool _allowTClassPMDAcroSharing;    // Share jobs between T-class modelers of other materials

        /// <summary>
        /// All three options start false until a caller turns them on.
        /// </summary>
        public RandDOptions()
        {
            _allowOverlapDownload = false;
            _allowTClassDownload = false;
            _allowTClassPMDAcroSharing = false;
        }

        /// <summary>
        /// Read-only property: the value changes only through SetAllowOverlapDownload, while the
        /// two T-class options have public setters.
        /// </summary>
        public bool AllowOverlapDownload
        {
            get { return _allowOverlapDownload; }
        }

        /// <summary>
        /// Set whether a pack with overlapping parts may be downloaded.
        /// </summary>
        /// <param name="owner"> Object requesting this change. </param>
        /// <param name="newval"> New value </param>
        public void SetAllowOverlapDownload(object owner, bool newval)
        {
            // Assigns every time and raises no event, so readers see the change only on their next
            // read.
            _allowOverlapDownload = newval;
        }

        public bool AllowTClassDownload
        {
            get { return _allowTClassDownload; }
            set { _allowTClassDownload = value; }
        }

        public bool AllowTClassPMDAcroSharing
        {
            get { return _allowTClassPMDAcroSharing; }
            set { _allowTClassPMDAcroSharing = value; }
        }
    }
}
