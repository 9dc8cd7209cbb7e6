using System;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using ModelServerTypes;
using commonnet;

namespace PrinterSelect
{
	/// <summary>
	/// The printer the panel selected last, kept in the settings file.
	/// </summary>
	[Serializable]
	public class PrinterSelectSettings
	{
		/// <summary>
		/// Null when nothing was selected; RestoreSettings then keeps the current selection.
		/// </summary>
		public string PrinterName;
	}

	public partial class PrinterSelectControl
	{
		/// <summary>
		/// Starts the model server in this process over the data folder's modeler.setup and takes its status.
		/// </summary>
		private void CreateModelServerClient()
		{
			try
			{
				// Runs first. It makes sure modeler.setup exists and holds at least one entry, and
				// it ends the application when it cannot.
				ValidateModelerSetup();
				PHModelerFile.ReadPhoneHomeModelerList(_stratadatadir);
				_modelServerAppName = _stratadatadir;
				_modelerWinService = new ModelServer.ModelServerWinService();
				_modelerWinService.StartStatusDLL(_modelServerAppName);
				_modelServerStatus = _modelerWinService.Status;
				_modelerList = _modelerWinService.ModelerList;
				_modelServerStatus.ModelerStatus += new ModelServerTypes.ModelerStatusHandler(MyOnModelerStatus);
				// Set last, so it is true only when every step above succeeded. Any failure leaves
				// the panel running without model server status.
				_modelServerOK = true;
			}
			catch (Exception ex)
			{
				_modelServerOK = false;
				Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterSelectControl.CreateModelServerClient, [{0}]", ex.ToString()));
			}
		}

		/// <param name="bf">The binary formatter for reading the data.</param>
		/// <param name="fs">The handle to the file for reading the data.</param>
		/// <returns>nothing</returns>
		public void RestoreSettings(BinaryFormatter bf, FileStream fs)
		{
			// These are read in exactly the order SaveSettings writes them: printer, notification
			// settings, list view settings, form size.
			PrinterSelectSettings printerSettings = (PrinterSelectSettings) bf.Deserialize(fs);
			StatusNotifySettings notifySettings = (StatusNotifySettings) bf.Deserialize(fs);
			_printerListSettings = (SaveListView.ListViewSettings) bf.Deserialize(fs);
			_printerListFormSize = (System.Drawing.Size) bf.Deserialize(fs);

			_modelerInfo.SetStatusNotifySMTPServer(this, notifySettings.SMTPServer);
			_modelerInfo.SetStatusNotifyEMailRecipients(this, notifySettings.EMailRecipients);
			_modelerInfo.SetStatusNotifyEnabled(this, notifySettings.Enabled);
			_modelerInfo.SetStatusNotifyFromEmail(this, notifySettings.FromEmail);
			_modelerInfo.SetStatusNotifyModelers(this, notifySettings.Modelers);
			_modelerInfo.StatusNotifyChangeComplete(this);

			// A name that is no longer in modeler.setup leaves the current selection as it is.
			if (printerSettings.PrinterName != null && _modColl != null && _modColl.ModelerList.ContainsName(printerSettings.PrinterName))
			{
				// the printer of the last session replaces the one first loaded: no type change to confirm
				_modelerInfo.SetModelerType(this, _modColl.ModelerList[printerSettings.PrinterName].InternalModel);
				this.set3DPrinterName(printerSettings.PrinterName);
			}
		}

		/// <param name="subj">Subject that sent the event.</param>
		/// <param name="owner">Object that generate the event, null means not generated locally.</param>
		/// <returns>Nothing</returns>
		private void StatusNotifySettingsChangeHandler(object subj, object owner)
		{
			try
			{
				if (_modelServerOK)
				{
					// Without the server, the change is kept only in ModelerInfo.
					_modelServerStatus.SetNotifySettings(ToNotifySettings(_modelerInfo.StatusNotifySettings));
				}
			}
			catch (Exception ex)
			{
				Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterSelectControl.StatusNotifySettingsChangeHandler, [{0}]", ex.ToString()));
			}
		}

		/// <param name="settings">The notification settings to test.</param>
		/// <returns>An error text, or an empty string when the test message was sent.</returns>
		private string testNotify(StatusNotifySettings settings)
		{
			// Stays empty when the test message went out; the server fills it with the error text
			// otherwise.
			string sError = "";
			if (!_modelServerOK)
			{
				return _rmApp.GetString("ServiceErrorShort");
			}
			try
			{
				_modelServerStatus.TestNotify("Printer status notification test",
					String.Format("This test message was sent by {0} on {1}.", System.Windows.Forms.Application.ProductName, Environment.MachineName),
					ToNotifySettings(settings), ref sError);
			}
			catch (Exception ex)
			{
				sError = ex.Message;
			}
			return sError;
		}

		/// <summary>
		/// The model server's form of the panel's notification settings.
		/// </summary>
		private NotifySettings ToNotifySettings(StatusNotifySettings settings)
		{
			NotifySettings notify = new NotifySettings("ModelServer", false, RaldezaUtil.IsCatalystEX(), new Translator(ModelerStateUtil.LocalizeStatusString));
			notify.SmtpServer = settings.SMTPServer;
			notify.From = settings.FromEmail;
			notify.Enabled = settings.Enabled;
			notify.EMailList = new EMailRecipients();
			// Null recipients or modelers give empty lists, never null ones. Only the keys of the
			// recipient collection are used.
			if (settings.EMailRecipients != null)
			{
				foreach (string sAddress in settings.EMailRecipients.AllKeys)
				{
					notify.EMailList.Add(new EMailRecipient(sAddress, true));
				}
			}
			notify.ModelerList = new StringCollection();
			if (settings.Modelers != null)
			{
				foreach (string sModeler in settings.Modelers)
				{
					notify.ModelerList.Add(sModeler);
				}
			}
			return notify;
		}

		/// <param name="ds">Status of the current modeler (ExtractedStatus, General, ...).</param>
		/// <returns>true when the status was shown.</returns>
		private bool UpdateStatusDisplayFromDataSet(DataSet ds)
		{
			try
			{
				// A missing table or row throws, and the method returns false, which the caller
				// treats as a failed parse. Only modelerState must exist as a column; the other
				// columns fall back to empty text through ColumnText.
				DataRow drET = ds.Tables["ExtractedStatus"].Rows[0];
				DataRow drGeneral = ds.Tables["General"].Rows[0];
				string sState = drET["modelerState"].ToString();
				string sJob = ColumnText(drET, "partName");

				_modelerInfo.SetModelerStatus(this, sState);
				if (sJob.Length > 0)
				{
					SetStatusText(String.Format("{0} - {1}", _modelerInfo.ModelerStatusLocalized, sJob));
				}
				_modelerInfo.SetMaterialInfo(this, ColumnText(drET, "modelMaterialName"), ColumnText(drET, "supportMaterialName"),
					ColumnFloat(drET, "modelMatlRemainingSpool"), ColumnFloat(drET, "supportMatlRemainingSpool"));

				SetElapsedTimeText(ColumnText(drET, "jobElapsedTime"));
				// timeRemaining is H:MM, or seconds; shown while a job builds
				string sRemaining = (sJob.Length > 0) ? ColumnText(drET, "timeRemaining") : "";
				int nRemaining;
				// Seconds become H:MM. For example, 9000 gives 2:30, since 9000/3600 = 2 and
				// 1800/60 = 30. A value already in H:MM fails the parse and is shown as it came.
				if (int.TryParse(sRemaining, NumberStyles.Integer, CultureInfo.InvariantCulture, out nRemaining))
				{
					sRemaining = String.Format("{0}:{1:D2}", nRemaining / 3600, (nRemaining % 3600) / 60);
				}
				SetTimeRemainingText(sRemaining);
				// the layer building, when the printer reports it
				string sLayer = "";
				// For example, currentLayer 120 and totalLayers 450 give "120 of 450".
				if (sJob.Length > 0 && ColumnText(drGeneral, "currentLayer").Length > 0)
				{
					sLayer = String.Format("{0} of {1}", ColumnText(drGeneral, "currentLayer"), ColumnText(drGeneral, "totalLayers"));
				}
				SetPrinterLayerText(sLayer);
				return true;
			}
			catch (Exception ex)
			{
				Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterSelectControl.UpdateStatusDisplayFromDataSet, [{0}]", ex.ToString()));
				return false;
			}
		}

		/// <summary>
		/// Keeps the materials a modeler reports in its modeler.setup entry (and in ModelerInfo for the current one).
		/// </summary>
		/// <param name="sModelerName">The modeler that reported the status.</param>
		/// <param name="ds">Its status.</param>
		private void UpdateModelerSetupInfo(string sModelerName, DataSet ds)
		{
			try
			{
				DataRow drET = ds.Tables["ExtractedStatus"].Rows[0];
				// For example, "ABS" and "" give "ABS". Two empty names give "", and then nothing
				// is stored.
				string sMaterials = String.Format("{0} {1}", ColumnText(drET, "modelMaterialName"), ColumnText(drET, "supportMaterialName")).Trim();
				lock (_modColl)
				{
					int index = _modColl.ModelerList.IndexOfName(sModelerName);
					// The file is rewritten only when the materials changed, not on every status.
					if (index < 0 || sMaterials.Length == 0 || sMaterials.Equals(_modColl.ModelerList.GetByIndex(index).Materials))
						return;
					_modColl.ModelerList.GetByIndex(index).Materials = sMaterials;
					_modColl.SaveModelerList(_modelerSetupPath);
				}
				if (sModelerName.Equals(selectedName()))
				{
					_modelerInfo.SetModelerMaterials(this, sMaterials);
				}
			}
			catch (Exception ex)
			{
				Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterSelectControl.UpdateModelerSetupInfo, [{0}]", ex.ToString()));
			}
		}

		private static string ColumnText(DataRow dr, string sColumn)
		{
			// A missing column and a DBNull value both give an empty string.
			return dr.Table.Columns.Contains(sColumn) ? dr[sColumn].ToString() : "";
		}

		private static float ColumnFloat(DataRow dr, string sColumn)
		{
			float f;
			// TryParse leaves f at 0 when the text is empty or not a number, so a missing volume
			// shows as 0.
			float.TryParse(ColumnText(dr, sColumn), NumberStyles.Float, CultureInfo.InvariantCulture, out f);
			return f;
		}
	}
}
