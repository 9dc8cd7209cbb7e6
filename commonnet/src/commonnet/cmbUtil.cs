/*
 * Sends a packed job to a printer through the Spdqcmdnet command channel and keeps job comments
 * within a byte limit. Both helpers load the application and string resource managers from
 * RaldezaUtil into shared statics on first use, and both report progress or warnings through
 * RaldezaStatusBar. sendCmb runs a fixed command sequence, maps the text reply to a CmbSendStatus
 * and raises CmbDownloadEvent with the outcome.
 */
#define DEBUG

using System;
using System.Diagnostics;
using System.Resources;
using System.Text;
using System.Windows.Forms;

namespace commonnet
{
    public class cmbUtil : System.IDisposable{
        /// <summary>
        /// Subscribers receive the package name and whether the send returned no reply text.
        /// </summary>
        public delegate void CmbDownloadEventHandler(string packName, bool downloadOK);
        public static event CmbDownloadEventHandler CmbDownloadEvent;

        /// <summary>
        /// Both are filled together on first use. Only _rmApp is tested, so the two stay in step.
        /// </summary>
        private static ResourceManager _rmApp;
        private static ResourceManager _rmStr;

        //*sendCmb()* 
        public static CmbSendStatus sendCmb(string ip, string job, string user, string packName, bool immediateBuild) {
            CmbSendStatus sendStatus = new CmbSendStatus();
            sendStatus = CmbSendStatus.Success;
            StringBuilder spdqResult = new StringBuilder(200);

            StringBuilder sbPrintCmd = new StringBuilder(100);
            // Doubled braces emit literal braces, so job, user and package name each reach the
            // command wrapped in { } and may contain spaces. The IP is passed bare.
            sbPrintCmd.AppendFormat("sendFileCMB {0} {{{1}}} {{{2}}} {{{3}}}", ip, job, user, packName);

            int result = 0;

            // Get the string resources
            if (_rmApp == null){
                _rmApp = RaldezaUtil.GetApplicationResources();
                _rmStr = RaldezaUtil.GetStringResources();
            }

            // Change \ to / 
            sbPrintCmd.Replace('\\', '/');

            // Backslashes in the whole command, including package paths, are converted to forward
            // slashes just above. The order below matters: the status text is shown, DoEvents lets
            // the UI repaint before the blocking calls, the connection opens before the send, and
            // the message and status bar are cleared afterwards.
            RaldezaStatusBar.StartInfiniteProgress(_rmStr.GetString("EstablishingConnection"));
            Spdqcmdnet.doSpdqCmd("setVar raldezaRPCMessage {Sending part to printer}", null, 0);
            Application.DoEvents();
            Spdqcmdnet.doSpdqCmd("establishConnection", null, 0);
            // Only this call collects a reply, up to the buffer's 200-character capacity.
            Spdqcmdnet.doSpdqCmd(sbPrintCmd.ToString(), spdqResult, spdqResult.Capacity);
            Spdqcmdnet.doSpdqCmd("setVar raldezaRPCMessage { }", null, 0);
            RaldezaStatusBar.ClearAll();

            // A reply containing "Unable to establish" maps to UnableToConnect, any other
            // non-empty reply to UnspecifiedError, and an empty reply to Success.
            if (spdqResult.ToString().IndexOf("Unable to establish") != -1){
                sendStatus = CmbSendStatus.UnableToConnect;
                Debug.WriteLine(spdqResult.ToString());
            }
            else if (spdqResult.Length > 0){
                sendStatus = CmbSendStatus.UnspecifiedError;      // spdq was able to connect but & got error response
                Debug.WriteLine(spdqResult.ToString());
            }
            else{
                result = 1;
            }

            // Raise the event
            CmbDownloadEventHandler handler = CmbDownloadEvent;
            if (handler != null){
                handler(packName, (result != 0));
            }
            return sendStatus;
        }

        //*CmbCheckCommentSize()* 
        public static string CmbCheckCommentSize(string tmpComment) {
            string resultComment = tmpComment;
            // The limit is measured in UTF-8 bytes, so a multibyte character counts more than
            // once.
            int tmpCommentLength = Encoding.UTF8.GetByteCount(tmpComment);

            // Get the rm if need be
            if (_rmApp == null){
                _rmApp = RaldezaUtil.GetApplicationResources();
                _rmStr = RaldezaUtil.GetStringResources();
            }

            //max size is 500 bytes
            if (tmpCommentLength > 499){
                int lengthTmp;
                string tmpComment2;
                StringBuilder sb = new StringBuilder();
                string CADProgram = "";

                // Keeps the text from the first "!!!!!" marker onward and replaces everything
                // before it with an application-specific prefix, which is empty for TeamBuilder.
                string sTemp = tmpComment.Substring(tmpComment.IndexOf("!!!!!"));

                //This is dependent on the app, the tmpComment may have the Designjet3D or CatalystEX comment appended

                if (RaldezaUtil.GetApplicationID() == ApplicationID.Designjet3D){
                    CADProgram = _rmApp.GetString("PrinterPacking.FileWrittenByDesignjet");
                } else if (RaldezaUtil.GetApplicationID() == ApplicationID.TeamBuilder) {
                    CADProgram = "";
                } else{
                    CADProgram = _rmApp.GetString("PrinterPacking.FileWrittenBy");
                }

                sb.AppendFormat("{0}{1}", CADProgram, sTemp.ToString());

                // Truncate from the end until the comment fits the size limit
                resultComment = sb.ToString();
                // Remove(n) keeps the first n characters, so each pass drops one more character
                // from the end until the UTF-8 size is 499 or less. The do-while drops at least
                // the last character.
                lengthTmp = resultComment.Length - 1;

                do{
                    tmpComment2 = resultComment.Remove(lengthTmp);
                    lengthTmp--;
                }
                while (Encoding.UTF8.GetByteCount(tmpComment2) > 499);

                resultComment = tmpComment2;

                // Set GUI warning that size has been exceeded
                RaldezaStatusBar.SetStatusText(_rmStr.GetString("cmbUtil.CMBNoteLimit"), StatusMsgType.Warning);
            }

            return resultComment;
        }

        /// <summary>
        /// Nothing to release; derived classes can override this.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    } // end class cmbUtil
} // end namespace commonnet
