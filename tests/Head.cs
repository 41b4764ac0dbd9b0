/*
 * Drives every test through one static message-loop thread and one static Host that collects each
 * frame the head sends. A Head instance deletes the settings key and sets the network prefix to
 * loopback. It then creates and shows a MainForm on that thread and discards frames left from
 * earlier tests. Tests reach the form only through On, poll with Until, and match host frames with
 * Expect or ExpectNone. Test parallelisation is disabled because all tests share this thread, the
 * host's ports and the registry key.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using DiagHost;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DiagHead.Tests
{
    // A MainForm shown as Program shows it, on the one UI thread of the tests, with its settings
    // reset; and the host that the tests play on 127.0.0.2.
    public sealed class Head : IDisposable
    {
        private static Control ui;
        public static readonly Host Host = new Host(IPAddress.Parse("127.0.0.2"));
        public readonly MainForm Form;
        // Set when the status strip (LED or connection status) is changed off the UI thread.
        public bool StatusChangedOffUIThread;

        static Head()
        {
            // The event holds the caller until the control exists and has a handle on the new
            // thread.
            ManualResetEvent ready = new ManualResetEvent(false);
            Control control = null;
            Thread thread = new Thread(() =>
            {
                control = new Control();
                // Reading Handle creates the window on this thread, so later Invoke calls on ui
                // run here.
                IntPtr handle = control.Handle;
                ready.Set();
                Application.Run();
            });
            // STA is required for the form's modal boxes and the clipboard.
            thread.SetApartmentState(ApartmentState.STA);
            // A background thread lets the test process end although Application.Run never
            // returns.
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
            ui = control;
        }

        public static RegistryKey Settings
        {
            get { return Registry.LocalMachine.CreateSubKey(@"SOFTWARE\IXVIVAN\DiagHeadEmul"); }
        }

        public Head(string name = null, object value = null)
        {
            // Deleting the whole key lets MainForm write its defaults afresh for each test. The
            // false argument means a missing key raises no exception.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\IXVIVAN\DiagHeadEmul", false);
            Settings.SetValue("NetworkPrefix", "127.0.0.");
            // An optional value is stored before the form starts, for example SignalQuality 150 or
            // an unmatched NetworkPrefix.
            if (name != null)
                Settings.SetValue(name, value);
            Form = On(() => { MainForm form = new MainForm(); form.Show(); return form; });
            // InvokeRequired is true when the strip is invalidated from another thread; the |=
            // keeps the flag set once it has been seen.
            On(() => Form.Controls["StatusStrip"]).Invalidated += (s, e) => StatusChangedOffUIThread |= Form.InvokeRequired;
            // Drains frames that were queued before this head started.
            while (Host.Frames.TryTake(out _)) { }
        }

        public static T On<T>(Func<T> f)
        {
            // Runs f synchronously on the UI thread; Control.Invoke passes an exception thrown
            // there back to the caller.
            return (T)ui.Invoke(f);
        }

        public ToolStripItem Item(string name)
        {
            return On(() => Form.MainMenuStrip.Items[name]);
        }

        public void Click(string name)
        {
            On(() => { Form.MainMenuStrip.Items[name].PerformClick(); return 0; });
        }

        // Clicks an item that opens a modal box, and returns the box once it is shown.
        public Form ClickForBox(string name, string title)
        {
            // BeginInvoke is needed because the click opens a modal box whose ShowDialog does not
            // return until it closes; Invoke would block the test. The box is then found by
            // polling the open forms for a visible one with the title.
            ui.BeginInvoke(new Action(() => Form.MainMenuStrip.Items[name].PerformClick()));
            return Until(() => On(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == title && f.Visible)));
        }

        public string[] Log
        {
            get { return On(() => ((ListBox)Form.Controls["LogList"]).Items.Cast<string>().ToArray()); }
        }

        public void WaitLog(string line)
        {
            Until(() => Log.Contains(line));
        }

        public string Status
        {
            get { return On(() => ((StatusStrip)Form.Controls["StatusStrip"]).Items["ConnectionStatus"].Text); }
        }

        public void Run()
        {
            Click("RunButton");
            Expect("CMD_MT_FREE");
        }

        // The next frames that the host gets with these texts in them, in any order.
        public static string[] Expect(params string[] parts)
        {
            // A frame fills the first still-empty slot whose text it contains, and can fill
            // several slots. A frame that matches no empty slot is discarded. Example: parts "A"
            // and "B" with frames "xB" then "yA" return { "yA", "xB" }.
            string[] found = new string[parts.Length];
            string frame;
            // Each wait is up to 5 seconds per frame; one timeout ends the search and causes the
            // throw below.
            while (found.Contains(null) && Host.Frames.TryTake(out frame, 5000))
                for (int i = 0; i < parts.Length; i++)
                    if (found[i] == null && frame.Contains(parts[i]))
                        found[i] = frame;
            if (found.Contains(null))
                throw new Exception("The host got no frame with " + string.Join(", ", parts));
            return found;
        }

        public static void ExpectNone(string part, int ms)
        {
            // The pause and drain drop frames already in flight. Then for ms milliseconds no frame
            // may contain part. Math.Max keeps the timeout from going negative, since
            // BlockingCollection.TryTake rejects negative timeouts other than -1.
            Thread.Sleep(300);
            while (Host.Frames.TryTake(out _)) { }
            Stopwatch watch = Stopwatch.StartNew();
            string frame;
            while (Host.Frames.TryTake(out frame, Math.Max(0, ms - (int)watch.ElapsedMilliseconds)))
                Assert.DoesNotContain(part, frame);
        }

        public static void NoErrorBox()
        {
            // Any open form whose title starts with "Error" fails the test.
            Assert.DoesNotContain(On(() => Application.OpenForms.Cast<Form>().ToArray()), f => f.Text.StartsWith("Error"));
        }

        public static T Until<T>(Func<T> f)
        {
            // Up to 100 tries 50 ms apart, about 5 seconds. A result equal to default(T), such as
            // null or false, counts as not ready, so Until works for both lookups and conditions.
            for (int i = 0; i < 100; i++, Thread.Sleep(50))
            {
                T value = f();
                if (!Equals(value, default(T)))
                    return value;
            }
            throw new TimeoutException();
        }

        public void Dispose()
        {
            // A test that exits the form has already disposed it.
            if (On(() => Form.IsDisposed))
                return;
            if (Item("StopButton").Enabled)
                Click("StopButton");
            // Waiting for "Disconnected" lets the head's connection close before the form is
            // disposed and the next test starts.
            Until(() => Status == "Disconnected");
            On(() => { Form.Dispose(); return 0; });
        }
    }
}
