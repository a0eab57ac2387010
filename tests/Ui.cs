using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace NntpApp.Tests {
	/// <summary>
	/// Runs window tests one at a time, each on its own STA thread that pumps the messages.
	/// </summary>
	[CollectionDefinition("UI", DisableParallelization = true)]
	public class UiCollection {
	}

	static class Ui {
		public static void Run(Action body) {
			Exception error = null;
			Thread thread = new Thread(() => {
				try {
					body();
				} catch (Exception e) {
					error = e;
				}
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
			if (error != null)
				throw new Exception("UI thread failed", error);
		}

		/// <summary>
		/// Pumps messages until cond holds or 15 seconds have passed.
		/// </summary>
		public static bool WaitFor(Func<bool> cond) {
			Stopwatch watch = Stopwatch.StartNew();
			while (!cond() && watch.ElapsedMilliseconds < 15000) {
				Application.DoEvents();
				Thread.Sleep(10);
			}
			return cond();
		}

		public static T Find<T>(Control parent, string name) where T : Control {
			return (T)parent.Controls.Find(name, true)[0];
		}

		public static IEnumerable<T> All<T>(Control parent) where T : Control {
			foreach (Control c in parent.Controls) {
				if (c is T)
					yield return (T)c;
				foreach (T child in All<T>(c))
					yield return child;
			}
		}

		/// <summary>
		/// Sends a click, or with clicks 2 a double click, to the control's own mouse handlers.
		/// </summary>
		public static void Click(Control c, int x, int y, int clicks) {
			Call(c, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
			Call(c, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
			if (clicks == 2) {
				Call(c, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 2, x, y, 0));
				Call(c, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, x, y, 0));
			}
		}

		/// <summary>
		/// Runs body and waits for a message box, which a timer closes; returns its title and text
		/// as "title: text", or null when none showed within 15 seconds. answer gets each other
		/// dialog shown meanwhile.
		/// </summary>
		public static string ShownMessage(Action body, Action<Form> answer = null) {
			string shown = null;
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
			timer.Tick += delegate {
				foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) {
					FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
					if (text != null) {
						shown = f.Text + ": " + text.GetValue(f);
						f.Close();
					} else if (f.Modal && answer != null) {
						answer(f);
					}
				}
			};
			timer.Start();
			body();
			WaitFor(() => shown != null);
			timer.Stop();
			return shown;
		}

		public static void Call(Control c, string method, EventArgs e) {
			typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
		}
	}
}
