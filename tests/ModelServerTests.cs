/*
 * Starts the model server's status service in-process over a temporary folder, where each printer
 * is a subfolder holding a status file, and checks what its polling reports. The constructor
 * writes both status files and a modeler.setup naming two printers. It then starts the service,
 * shortens its poll intervals and hooks the status event; each test subscribes and waits.
 * OnModelerStatus records each modeler's latest state in a dictionary and pulses on it, and
 * WaitForState blocks on the same lock until the wanted state appears or the deadline passes.
 * SmtpListener is a small local mail server that lets the notice tests read what was sent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ModelServer;
using ModelServerTypes;
using Xunit;

namespace Tests
{
	// ModelServer as PrinterSelect runs it: the service started in-process, its Status subscribed, each printer's
	// status XML received through ModelerStatus; printers are folders under RALDEZA_PRINTERS (the engine stand-in).
	public class ModelServerTests : IDisposable
	{
		private readonly string _dir;
		private readonly string _printers;
		private readonly ModelServerWinService _service;
		private readonly Status _status;
		/// <summary>
		/// Holds the latest state for each modeler name. It is also the monitor that
		/// OnModelerStatus pulses and WaitForState waits on.
		/// </summary>
		private readonly Dictionary<string, string> _states = new Dictionary<string, string>();

		public ModelServerTests()
		{
			_dir = Path.Combine(Path.GetTempPath(), "ms-" + Guid.NewGuid().ToString("N"));
			_printers = Path.Combine(_dir, "printers");
			// Called with the folder that the status files below are written into, before any of
			// them exists.
			EngineTests.SetPrinters(_printers);
			SetPrinterState("127.0.0.1", "Idle");
			SetPrinterState("127.0.0.2", "Idle");
			Directory.CreateDirectory(Path.Combine(_dir, "modelers"));
			// Each line holds a braced name, a model, an address and three empty braced fields.
			// The addresses match the two status folders created above.
			File.WriteAllText(Path.Combine(Path.Combine(_dir, "modelers"), "modeler.setup"),
				"{printer01} fox 127.0.0.1 {} {} {}\n{printer02} fox 127.0.0.2 {} {} {}\n");

			_service = new ModelServerWinService();
			_service.StartStatusDLL(_dir);
			_status = _service.Status;
			// Short poll intervals let changes show up within the few-second timeouts that the
			// tests wait for.
			_status.SlowInterval = TimeSpan.FromSeconds(1);
			_status.FastInterval = TimeSpan.FromSeconds(0.5);
			// The handler is attached before any test subscribes.
			_status.ModelerStatus += new ModelerStatusHandler(OnModelerStatus);
		}

		public void Dispose()
		{
			// The teardown order is unsubscribe, stop the service, then delete the folder the
			// service was reading from.
			_status.UnsubscribeSynch();
			_service.StopStatusDLL();
			Directory.Delete(_dir, true);
		}

		private void SetPrinterState(string ip, string state)
		{
			string folder = Path.Combine(_printers, ip);
			Directory.CreateDirectory(folder);
			// The template status file from the test data; only its {Idle} token is swapped for
			// the wanted state.
			string idle = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "StatusFileTypes", "idle.status"));
			// written whole and moved in, as the printer would: a poll never reads half a file
			string next = Path.Combine(folder, "status.new");
			File.WriteAllText(next, idle.Replace("{Idle}", "{" + state + "}"));
			if (File.Exists(Path.Combine(folder, "status")))
				File.Replace(next, Path.Combine(folder, "status"), null);
			else
				File.Move(next, Path.Combine(folder, "status"));
		}

		// As PrinterSelect's MyOnModelerStatus: the XML file read for the state (an error result = disconnected), then deleted.
		private void OnModelerStatus(string ModelerName, string FileName, string CmdResult, int CmdResultLength, bool DataCached, string Source)
		{
			// This default is kept when the call carries an error result, which shows as a nonzero
			// result length.
			string state = "Disconnected";
			if (CmdResultLength == 0)
			{
				DataSet ds = new DataSet("Status");
				ds.ReadXml(FileName, XmlReadMode.Auto);
				// The state is read from the first row of the ExtractedStatus table; a non-string
				// value becomes null and never matches a wanted state.
				state = ds.Tables["ExtractedStatus"].Rows[0]["modelerState"] as string;
			}
			// The file is deleted in both branches, whether or not it was read.
			File.Delete(FileName);
			lock (_states)
			{
				_states[ModelerName] = state;
				// Wakes every waiter, and each one rechecks the modeler it is waiting for.
				Monitor.PulseAll(_states);
			}
		}

		private bool WaitForState(string modeler, string state, int timeoutMS)
		{
			DateTime end = DateTime.Now.AddMilliseconds(timeoutMS);
			lock (_states)
			{
				string current;
				while (!(_states.TryGetValue(modeler, out current) && current == state))
				{
					// The remaining time is recomputed on each loop, because a pulse for another
					// modeler wakes the waiter early. For example, with a 10000 ms limit and a
					// wake after 3000 ms, the next wait is about 7000 ms.
					int left = (int)(end - DateTime.Now).TotalMilliseconds;
					if (left <= 0)
					{
						return false;
					}
					// Wait releases the lock while blocked, which lets OnModelerStatus take it and
					// record a state.
					Monitor.Wait(_states, left);
				}
			}
			return true;
		}

		[Fact]
		public void StatusChange_ReachesModelerStatus()
		{
			// The test subscribes to printer01 only, yet the next wait shows that printer02's
			// reports arrive as well.
			_status.Subscribe("printer01");
			Assert.True(WaitForState("printer01", "Idle", 10000));
			Assert.True(WaitForState("printer02", "Idle", 10000));

			SetPrinterState("127.0.0.2", "Building");

			Assert.True(WaitForState("printer02", "Building", 3000));
		}

		[Fact]
		public void RemovedPrinterFolder_ReportsDisconnected()
		{
			_status.Subscribe("printer01");
			Assert.True(WaitForState("printer01", "Idle", 10000));

			// Deleting the folder takes away printer01's status file, and the next report for it
			// must be Disconnected.
			Directory.Delete(Path.Combine(_printers, "127.0.0.1"), true);

			Assert.True(WaitForState("printer01", "Disconnected", 3000));
			string result = "";
			int length = 0;
			// After the disconnect the cached status is an error result, so its reported length is
			// nonzero.
			Assert.True(_status.GetCachedXmlStatusSynch(Path.Combine(_dir, "cached.xml"), "printer01", ref result, ref length));
			Assert.NotEqual(0, length);
		}

		// The printer list (PrinterSelect) rewrites modeler.setup while subscribed: the new printer is polled too.
		[Fact]
		public void PrinterAddedToModelerSetup_IsPolled()
		{
			_status.Subscribe("printer01");
			Assert.True(WaitForState("printer01", "Idle", 10000));

			// Appends a third entry with the second printer's address, so printer03 reports that
			// folder's Idle state.
			File.AppendAllText(Path.Combine(Path.Combine(_dir, "modelers"), "modeler.setup"), "{printer03} fox 127.0.0.2 {} {} {}\n");

			Assert.True(WaitForState("printer03", "Idle", 5000));
		}

		private NotifySettings Settings(int port)
		{
			// The SMTP server is given as host:port so that mail goes to the listener's randomly
			// chosen port.
			NotifySettings settings = new NotifySettings("ModelServer", false, true, null);
			settings.SmtpServer = "127.0.0.1:" + port;
			settings.From = "catalystex@example.com";
			settings.EMailList.Add(new EMailRecipient("ops@example.com", true));
			settings.Enabled = true;
			return settings;
		}

		[Fact]
		public void TestNotify_ReachesLocalSmtpListener()
		{
			using (SmtpListener smtp = new SmtpListener())
			{
				string error = null;
				_status.TestNotify("Test notice", "It works.", Settings(smtp.Port), ref error);

				Assert.Equal("", error);
				string mail = smtp.WaitForMail(5000);
				Assert.Contains("RCPT TO:<ops@example.com>", mail);
				Assert.Contains("Subject: Test notice", mail);
			}
		}

		// Only the printers of the notify list send a notice; the first status of a printer is no change.
		[Fact]
		public void StateChange_MailsNoticeForListedPrinter()
		{
			using (SmtpListener smtp = new SmtpListener())
			{
				NotifySettings settings = Settings(smtp.Port);
				settings.ModelerList.Clear();
				settings.ModelerList.Add("printer01");
				_status.SetNotifySettings(settings);
				_status.Subscribe("printer01");
				Assert.True(WaitForState("printer01", "Idle", 10000));
				Assert.True(WaitForState("printer02", "Idle", 10000));
				// Drains any notices already sent while the printers came up; each wait gives up
				// after 500 ms without mail.
				while (smtp.WaitForMail(500) != null)
				{
					// a notice of the printers coming up, before this test's changes
				}

				// printer02 changes first but is not on the notify list.
				SetPrinterState("127.0.0.2", "Building");
				Assert.True(WaitForState("printer02", "Building", 3000));
				SetPrinterState("127.0.0.1", "Building");
				Assert.True(WaitForState("printer01", "Building", 3000));

				string mail = smtp.WaitForMail(5000);
				Assert.Contains("Subject: 3D Printer Status: printer01: Building", mail);
				// No further mail within a second shows that printer02's change sent nothing.
				Assert.Null(smtp.WaitForMail(1000));
			}
		}

		// A minimal SMTP server on 127.0.0.1 that keeps each mail's envelope and data.
		private class SmtpListener : IDisposable
		{
			/// <summary>
			/// Port 0 lets the system pick a free port, which is read back through Port.
			/// </summary>
			private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
			private readonly Queue<string> _mails = new Queue<string>();

			public SmtpListener()
			{
				_listener.Start();
				Thread thread = new Thread(Serve);
				thread.IsBackground = true;
				thread.Start();
			}

			public int Port
			{
				get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
			}

			private void Serve()
			{
				try
				{
					// Serves one connection at a time until Dispose stops the listener. That makes
					// AcceptTcpClient throw, and the catch below ends the thread.
					while (true)
					{
						using (TcpClient client = _listener.AcceptTcpClient())
						using (StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII))
						using (StreamWriter writer = new StreamWriter(client.GetStream(), Encoding.ASCII))
						{
							writer.NewLine = "\r\n";
							writer.AutoFlush = true;
							// The SMTP greeting, which the client waits for before sending
							// commands.
							writer.WriteLine("220 localhost");
							StringBuilder mail = new StringBuilder();
							string line;
							while ((line = reader.ReadLine()) != null)
							{
								// Every command line, including the envelope, goes into the
								// captured mail text.
								mail.AppendLine(line);
								// The reply is chosen from the first four characters, upper-cased.
								// For example, "data" and "DATA" both match, and "EHLO x" gives
								// "EHLO".
								string verb = line.Length >= 4 ? line.Substring(0, 4).ToUpper() : line;
								if (verb == "DATA")
								{
									writer.WriteLine("354 end with .");
									// Reads message lines up to the lone dot; the dot itself is
									// not stored.
									while ((line = reader.ReadLine()) != null && line != ".")
									{
										mail.AppendLine(line);
									}
									lock (_mails)
									{
										// The mail is queued under the lock and pulsed so that a
										// WaitForMail caller wakes.
										_mails.Enqueue(mail.ToString());
										Monitor.PulseAll(_mails);
									}
									writer.WriteLine("250 OK");
								}
								else if (verb == "QUIT")
								{
									writer.WriteLine("221 bye");
									break;
								}
								else
								{
									writer.WriteLine("250 OK");
								}
							}
						}
					}
				}
				catch (Exception)
				{
					// listener stopped
				}
			}

			public string WaitForMail(int timeoutMS)
			{
				lock (_mails)
				{
					if (_mails.Count == 0)
					{
						// Waits only once; a pulse and a timeout both fall through to the count
						// check, so null means no mail arrived in time.
						Monitor.Wait(_mails, timeoutMS);
					}
					return _mails.Count == 0 ? null : _mails.Dequeue();
				}
			}

			public void Dispose()
			{
				// Stopping the listener makes the pending accept in Serve throw, which ends that
				// thread.
				_listener.Stop();
			}
		}
	}
}
