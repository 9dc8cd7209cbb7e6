using System;
using System.Text;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using StatusBarProgress;
using System.Globalization;

namespace commonnet
{
	/// <summary>
	/// User control that displays program status and
	/// progress bar
	/// </summary>
	public class RaldezaStatusBar : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Progress message delegate; used to declare the event
		/// </summary>
		public delegate void ProgressMsgDelegate(int percentage,string msg);

        // -----------------------
        // Forms specific data
        // -----------------------
		private System.Windows.Forms.StatusBar StatusBarBase;
		private System.Windows.Forms.StatusBarPanel statusBarPanel1;
		private StatusBarProgress.ProgressPanel statusBarPanel2;
		private System.Windows.Forms.StatusBarPanel statusBarPanel3;

		/// <summary>
		/// Required designer variable
		/// </summary>
		private System.ComponentModel.Container components;

        // -----------------------
        // Module specific data
        // -----------------------

		/// <summary>
		/// Singleton instance of this User Control
		/// Since only one of these user controls exist in an app,
		/// we don't have to keep track of several instances.
		/// </summary>
		private static RaldezaStatusBar _staticBar;

		/// <summary>
		/// Cache of last percent complete
		/// </summary>
		private static int _lastPercent;

		/// <summary>
		/// Panel#1 status message type
		/// </summary>
		private StatusMsgType _panel1MsgType;

		/// <summary>
		/// Pen to use when drawing
		/// </summary>
		private Pen _drawPen;

		/// <summary>
		/// Brush to use when drawing text
		/// </summary>
		private SolidBrush _fontBrush;

		/// <summary>
		/// Brush to use when drawing error text
		/// </summary>
		private SolidBrush _errorfontBrush;

        /// <summary>
		/// Brush to use when drawing error
		/// </summary>
		private SolidBrush _errorBrush;

		/// <summary>
		/// Brush to use when drawing warning
		/// </summary>
		private SolidBrush _warningBrush;

		/// <summary>
		/// Brush to use when drawing info
		/// </summary>
		private SolidBrush _infoBrush;

		/// <summary>
		/// Resource manager instance
		/// </summary>
		private ResourceManager _rmPucApp;

        /// <summary>
        /// C'tor
        /// </summary>
		public RaldezaStatusBar()
		{
			// If component setup fails, the partly built control is disposed before the original
			// exception is rethrown.
			try
			{
				InitializeComponent();
				InitializeMembers();
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

        /// <summary>
        /// Clears the message in status bar panel 1
        /// Clears the progress bar and panel3 text
        /// </summary>
        public static void ClearAll()
        {
            // Every static member works on the most recently constructed bar. Calling one before
            // any bar exists throws a NullReferenceException.
            _staticBar.statusBarPanel1.Text = "";
            _staticBar._panel1MsgType       = StatusMsgType.Info;
            _staticBar.statusBarPanel2.Reset();
            _staticBar.statusBarPanel3.Text = "";

            // Forces an immediate repaint so the cleared panels show even while the caller keeps
            // the UI thread busy.
            _staticBar.Update();

			// A percentage of -1 tells listeners that only the message changed and there is no
			// progress value. SetStatusText uses the same marker.
			_staticBar.RaiseProgressMsgEvent(-1, "");
        }

        /// <summary>
        /// Sets the text in StatusBar and raises
        /// an event since server code doesn't
        /// always work on the right thread
        /// Clears the progress bar and panel3 text
        /// </summary>
        /// <param name="msg">Message to display</param>
        /// <param name="msgtype">Message type</param>
        public static void SetStatusText(string msg,StatusMsgType msgtype)
        {
            _staticBar.statusBarPanel1.Text = msg;
            _staticBar._panel1MsgType       = msgtype;
            // A new message also empties the progress bar and panel 3, so stale progress never
            // sits next to it.
            _staticBar.statusBarPanel2.Reset();
            _staticBar.statusBarPanel3.Text = "";
            
			_staticBar.RaiseProgressMsgEvent(-1, msg);
        }
		
        /// <summary>
        /// Sets an information text in StatusBar (see SetStatusText(string, StatusMsgType))
        /// </summary>
        /// <param name="msg">Message to display</param>
        public static void SetStatusText(string msg)
        {
            SetStatusText(msg, StatusMsgType.Info);
        }

        /// <summary>
        /// Sets the text in StatusBar and doesn't
        /// raise an event as in existing SetStatusText function to avoid
        /// recursion.
        /// DO NOT CALL BEFORE CALLING SETSTATUSTEXT as we cannot reset here.
        /// </summary>
        /// <param name="msg">Message to display</param>
        /// <param name="msgtype">Message type</param>
        public static void SetOnlyStatusText(string msg, StatusMsgType msgtype)
        {
            _staticBar.statusBarPanel1.Text = msg;
            _staticBar._panel1MsgType       = msgtype;
        }

        /// <summary>
        /// Sets the progress and accompanying
        /// message; raises an event since
        /// server code doesn't always run on
        /// the right thread
        /// </summary>
        /// <param name="percentage">Percent complete to display</param>
        /// <param name="msg">Message to display</param>
        public static void SetProgress(int percentage,string msg)
        {
            // Progress always switches panel 1 back to the Info colours, even when an error
            // message is still shown there.
            _staticBar._panel1MsgType = StatusMsgType.Info;

            // A null or empty msg keeps the current panel 3 text. Identical text is not
            // reassigned.
            if((null != msg) &&
			   (!msg.Equals("")) &&
               (!string.Equals(msg, _staticBar.statusBarPanel3.Text)))
            {
                _staticBar.statusBarPanel3.Text = msg;
            }
			
			// If animating from infinite progress, we need to set
			// panel 2 to non-infinite progress thing.
			if(_staticBar.statusBarPanel2.AnimationStyle == ProgressDisplayStyle.Infinite)
			{
				// When leaving infinite mode, the bar is emptied and the count restarts at 0, so
				// the step loop below fills it from zero.
				_staticBar.statusBarPanel2.Reset();
				_staticBar.statusBarPanel2.AnimationStyle = ProgressDisplayStyle.Classic;
				_lastPercent = 0;
			}

			// The panel only moves by Step (StepSize 1, EndPoint 100), so it is advanced by the
			// difference. For example, going from 30 to 45 takes 15 steps.
			if (percentage > _lastPercent)
			{
				for(int i=0; i<(percentage - _lastPercent); i++)
				{
					_staticBar.statusBarPanel2.Step();
				}
			}
			else if((_lastPercent > percentage) ||
				    (percentage >= 100))
			{
				// Going backwards empties the bar, and so does repeating a value of 100 or more.
				// Repeating a value below 100 leaves the bar as it is.
				_staticBar.statusBarPanel2.Reset();
			}

			// Remembered so the next call steps only by the difference.
			_lastPercent = percentage;
			_staticBar.RaiseProgressMsgEvent(percentage, msg);
        }

		/// <summary>
		/// Starts the Infinite progress operation for a round blue ball 
		/// to animate continuously without bounds to indicate ongoing
		/// server process
		/// </summary>
		/// <param name="msg">Message to display</param>
		public static void StartInfiniteProgress(string msg)
		{
			// A null msg keeps the panel 3 text. Unlike SetProgress, an empty string is applied
			// here.
			if ((null != msg) &&
				(!string.Equals(msg, _staticBar.statusBarPanel3.Text)))
			{
				_staticBar.statusBarPanel3.Text = msg;
			}

			// Infinite mode clears panel 1 and raises no ProgressMsgEvent.
			_staticBar.statusBarPanel1.Text = "";
			_staticBar._panel1MsgType = StatusMsgType.Info;
			_staticBar.statusBarPanel2.Reset();
			_staticBar.statusBarPanel2.AnimationStyle = ProgressDisplayStyle.Infinite;
			// A 0.1 s tick is faster than the 0.5 s default set in InitializeComponent.
			TimeSpan tick = System.TimeSpan.FromSeconds(0.1);
			_staticBar.statusBarPanel2.AnimationTick = tick;
			_staticBar.statusBarPanel2.StartAnimation();
		}

		/// <summary>
		/// Stops the Infinite progress operation after a long wait
		/// to indicate that the server has finished working.
		/// </summary>
		public static void StopInfiniteProgress()
		{
			_staticBar.statusBarPanel3.Text = "";
			_staticBar.statusBarPanel2.Reset();
			// Panel 1 is not restored and no event is raised.
			_staticBar.statusBarPanel2.AnimationStyle = ProgressDisplayStyle.Classic;
		}

        /// <summary>
        /// Show an informative message on the status line and
        /// maintain the last message at the window
        /// </summary>
        /// <param name="lastMessage">
        /// Parameter message will be stored as the last message
        /// </param>
        public static void UpdateLastMessage(string lastMessage)
        {
            StringBuilder localesb = new StringBuilder();
            StringBuilder params_sb = new StringBuilder();

            Regex reg;
            // A null message throws here. Empty messages and the listed engine messages are
            // ignored, and panel 1 keeps its current text.
            if (lastMessage.Length < 1 ||
                lastMessage.IndexOf("Welcome to Insight") >= 0 ||
                lastMessage.IndexOf("STL size")        >= 0 || 
                lastMessage.IndexOf("raster width changed") >= 0)
            {
                return;
            }

            int afterIndex = lastMessage.IndexOf("after");
            // "after" has to start beyond index 1 so that the key is not empty. Remove(afterIndex
            // - 1) also drops the space before it. For example, "Job done after 1 hr 2 min 3 sec"
            // gives the key "Job done".
            if (afterIndex > 1)
            {
                Match mt;
                int hrs = 0, min = 0, sec = 0;

                /* everything before "after" in the message string is the message key value */
                params_sb.Append(lastMessage.Remove(afterIndex - 1));
                // Spaces in the key become underscores in PucResourceManager, and an unknown key
                // comes back unchanged.
                string localizedValue = _staticBar._rmPucApp.GetString(params_sb.ToString());

                // The patterns are tried from most to least specific: hours, minutes and seconds,
                // then minutes and seconds, then seconds only. If none matches, all three stay 0.
                // The IndexOf above is case-sensitive, while these patterns ignore case.
                reg = new Regex("^[\\w\\s].*after +([\\d]+) +hr +([\\d]+) +min +([\\d]+).*$", RegexOptions.IgnoreCase);
                mt  = reg.Match(lastMessage);
                if (mt.Success)
                {
                    // A digit run beyond the int range makes int.Parse throw, and nothing in this
                    // method catches it.
                    hrs = int.Parse(mt.Groups[1].Value);
                    min = int.Parse(mt.Groups[2].Value);
                    sec = int.Parse(mt.Groups[3].Value);
                }
                else
                {
                    reg = new Regex("^[\\w\\s].*after +([\\d]+) +min +([\\d]+).*$", RegexOptions.IgnoreCase);
                    mt  = reg.Match(lastMessage);
                    if (mt.Success)
                    {
                       min = int.Parse(mt.Groups[1].Value);
                       sec = int.Parse(mt.Groups[2].Value);
                    }
                    else
                    {
                        reg = new Regex("^[\\w\\s].*after +([\\d]+).*$", RegexOptions.IgnoreCase);
                        mt  = reg.Match(lastMessage);
                        if (mt.Success)
                        {
                            sec = int.Parse(mt.Groups[1].Value);
                        }
                    }
                }
                string sep = CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;

                string localString    = _staticBar._rmPucApp.GetString("CPU_duration");
                // For example, 1 hr, 2 min and 3 sec with ":" gives " 01:02:03". D2 pads but never
                // truncates, so 125 minutes prints as "125". The leading space separates the
                // timestamp from the CPU_duration text.
                string localTimeStamp = String.Format(" {0:D2}{1}{2:D2}{3}{4:D2}", hrs, sep, min, sep, sec);

                localesb.Append(localizedValue);
                localesb.Append(localString);
                localesb.Append(localTimeStamp);

                SetStatusText(localesb.ToString(), StatusMsgType.Info);
            }
            else if (lastMessage.IndexOf(", with problems") >= 0)
            {
                // The key is everything before the first comma, which may come earlier than ",
                // with problems".
                int commaIndex = lastMessage.IndexOf(",");
                params_sb.Append(lastMessage.Remove(commaIndex));
                string localizedValue = _staticBar._rmPucApp.GetString(params_sb.ToString());
                string localString    = _staticBar._rmPucApp.GetString(",_with_problems");
                localesb.Append(localizedValue);
                localesb.Append(localString);
                // Messages with problems are shown with the error colours.
                SetStatusText(localesb.ToString(), StatusMsgType.Error);
            }
            else if (lastMessage.StartsWith("Generic"))
            {
                string localizedValue = _staticBar._rmPucApp.GetString(lastMessage) ?? lastMessage;
                // Messages starting with "Generic" are shown as errors; all other messages are
                // shown as info.
                SetStatusText(localizedValue, StatusMsgType.Error);
            }
            else
            {
                string localizedValue = _staticBar._rmPucApp.GetString(lastMessage) ?? lastMessage;
                SetStatusText(localizedValue, StatusMsgType.Info);
            }
        }

        /// <summary>
        /// Gets the text and type of the last
        /// message stored in the status bar panel 1
        /// </summary>
        /// <param name="msg">Last message</param>
        /// <param name="msgtype">Last message type</param>
        public static void GetStatusText(ref string msg,ref StatusMsgType msgtype)
        {
            msg     = _staticBar.statusBarPanel1.Text;
            msgtype = _staticBar._panel1MsgType;
        }

        /// <summary>
        /// Progress message event; raised by
        /// SetStatusText and SetProgress routines
        /// </summary>
		public event ProgressMsgDelegate ProgressMsgEvent;

        /// <summary>
        /// Raises the progress message event if anyone is listening
        /// </summary>
        /// <param name="percentage">Percent complete</param>
        /// <param name="msg">Message</param>
        protected void RaiseProgressMsgEvent(int percentage, string msg)
        {
            // Copied to a local so that a handler removed between the null check and the call
            // cannot leave a null delegate.
            ProgressMsgDelegate handler = ProgressMsgEvent;
            if (null != handler)
            {
                handler(percentage, msg);
            }
        }

        /// <summary>
        /// Cleans up
        /// </summary>
        /// <param name="disposing">true if disposing; false if not</param>
        protected override void Dispose(bool disposing) 
		{
			try
			{
				// Pens and brushes are released only on an explicit Dispose. components is nulled
				// so a second Dispose skips it.
				if(disposing)
				{
					if (null != components)
					{
						components.Dispose();
						components = null;
					}
					if (null != _drawPen) _drawPen.Dispose();
					if (null != _fontBrush) _fontBrush.Dispose();
					if (null != _errorfontBrush) _errorfontBrush.Dispose();
					if (null != _errorBrush) _errorBrush.Dispose();
					if (null != _warningBrush) _warningBrush.Dispose();
					if (null != _infoBrush) _infoBrush.Dispose();
				}
			} 
			finally
			{
				// The base control is disposed even if releasing a brush throws.
				base.Dispose(disposing);
			}
        }

        /// <summary>
        /// Draws a panel; called when DrawItem
        /// event is raised
        /// </summary>
        /// <param name="sender">Object sending this message</param>
        /// <param name="sbdevent">Draw item details</param>
        private void PanelDraw(			   object sender, 
									 System.Windows.Forms.StatusBarDrawItemEventArgs sbdevent)
		{
			SolidBrush sbrush = null;

			// if (sbdevent.Index == 1) is ProgressPanel case to bypass the "Owner Draw property" being true
			if (sbdevent.Index == 0 || sbdevent.Index == 2)
			{
				// Float bounds are used so DrawString can lay the text out inside the panel
				// rectangle.
				RectangleF rfbounds = new RectangleF(
				    sbdevent.Bounds.X,
					sbdevent.Bounds.Y,
					sbdevent.Bounds.Width,
					sbdevent.Bounds.Height);

				StringFormat stringformat = new StringFormat();
				stringformat.Alignment     = StringAlignment.Near;
				stringformat.LineAlignment = StringAlignment.Center;
				// Only the Error type swaps the text brush. The fill colour is what tells the
				// message types apart.
				SolidBrush txtbrush = _fontBrush;

				if(sbdevent.Index == 0)
				{
					switch(_panel1MsgType)
					{
						case StatusMsgType.Info:
							sbrush = _infoBrush;
							break;
						case StatusMsgType.Warning:
							sbrush = _warningBrush;
							break;
						case StatusMsgType.Error:
							sbrush  = _errorBrush;
							txtbrush = _errorfontBrush;
							break;
					}
				}
				else
				{
					sbrush = _infoBrush;
				}
                sbdevent.Graphics.DrawRectangle(_drawPen, sbdevent.Bounds);
				sbdevent.Graphics.FillRectangle(sbrush, rfbounds);
				
				String lText = "";

                if (sbdevent.Index == 0)
                {
                    lText = statusBarPanel1.Text;  /* Need to use statusBarPanel1.Text for localization of status bar message */
                }
                else if (sbdevent.Index == 2)
                {
					lText = statusBarPanel3.Text;  /* Need to use statusBarPanel3.Text for localization of status bar message */
                }

                // Text is drawn in the StatusBar's own font, left-aligned and vertically centred.
                sbdevent.Graphics.DrawString(lText, ((System.Windows.Forms.StatusBar)sender).Font, txtbrush, rfbounds, stringformat);
			}
        }

        /// <summary>
        /// Initializes static data and events
        /// </summary>
        private void InitializeMembers()
        {
            // The newest instance becomes the target of all static calls, taking over from any
            // earlier bar, and the shared percent cache restarts at 0.
            _staticBar      = this;
            _lastPercent    = 0;
            _panel1MsgType  = StatusMsgType.Info;

            // Initialize brushes
            _drawPen          = new Pen(System.Drawing.Color.Black);
            _fontBrush        = new SolidBrush(System.Drawing.Color.Black);
            _errorfontBrush   = new SolidBrush(System.Drawing.Color.Black);
            // Info panels use the system Control colour. Warning and Error both fill yellow, and
            // both text brushes are black.
            _infoBrush        = new SolidBrush(System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Control));
            _warningBrush     = new SolidBrush(System.Drawing.Color.Yellow);
            _errorBrush       = new SolidBrush(System.Drawing.Color.Yellow);

			// This call also applies any UICulture override from the config to the current thread.
			_rmPucApp = commonnet.RaldezaUtil.GetPucApplicationResources();

            // DrawItem fires only for owner-drawn panels. All three panels are set to OwnerDraw in
            // InitializeComponent.
            this.StatusBarBase.DrawItem += new StatusBarDrawItemEventHandler(this.PanelDraw);
        }
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.StatusBarBase = new System.Windows.Forms.StatusBar();
            this.statusBarPanel1 = new System.Windows.Forms.StatusBarPanel();
            this.statusBarPanel2 = new StatusBarProgress.ProgressPanel();
            this.statusBarPanel3 = new System.Windows.Forms.StatusBarPanel();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).BeginInit();
            this.SuspendLayout();
            // 
            // StatusBarBase
            // 
            this.StatusBarBase.AccessibleDescription = "";
            this.StatusBarBase.AccessibleName = "";
            this.StatusBarBase.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.StatusBarBase.Dock = System.Windows.Forms.DockStyle.None;
            this.StatusBarBase.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.StatusBarBase.Location = new System.Drawing.Point(0, 0);
            this.StatusBarBase.Name = "StatusBarBase";
            this.StatusBarBase.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.statusBarPanel1,
            this.statusBarPanel2,
            this.statusBarPanel3});
            this.StatusBarBase.ShowPanels = true;
            this.StatusBarBase.Size = new System.Drawing.Size(1048, 36);
            this.StatusBarBase.TabIndex = 0;
            // 
            // statusBarPanel1
            // 
            this.statusBarPanel1.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.statusBarPanel1.MinWidth = 100;
            this.statusBarPanel1.Name = "statusBarPanel1";
            this.statusBarPanel1.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
            this.statusBarPanel1.Text = "";
            this.statusBarPanel1.Width = 441;
            // 
            // statusBarPanel2
            // 
            this.statusBarPanel2.AnimationStyle = StatusBarProgress.ProgressDisplayStyle.Classic;
            this.statusBarPanel2.AnimationTick = System.TimeSpan.Parse("00:00:00.5000000");
            this.statusBarPanel2.EndPoint = ((long)(100));
            this.statusBarPanel2.MinWidth = 50;
            this.statusBarPanel2.Name = "statusBarPanel2";
            this.statusBarPanel2.ProgressPosition = ((long)(0));
            this.statusBarPanel2.ShowText = false;
            this.statusBarPanel2.StartPoint = ((long)(0));
            this.statusBarPanel2.StepSize = 1L;
            this.statusBarPanel2.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
            this.statusBarPanel2.TextFont = new System.Drawing.Font("Arial", 8F);
            this.statusBarPanel2.Width = 150;
            // 
            // statusBarPanel3
            // 
            this.statusBarPanel3.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.statusBarPanel3.MinWidth = 100;
            this.statusBarPanel3.Name = "statusBarPanel3";
            this.statusBarPanel3.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
            this.statusBarPanel3.Text = "";
            this.statusBarPanel3.Width = 441;
            // 
            // RaldezaStatusBar
            // 
            this.Controls.Add(this.StatusBarBase);
            this.Location = new System.Drawing.Point(0, 615);
            this.Name = "RaldezaStatusBar";
            this.Size = new System.Drawing.Size(1048, 36);
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion
	}
}
