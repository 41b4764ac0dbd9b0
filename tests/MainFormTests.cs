/*
 * Tests MainForm's own menu and settings without host commands. Each test clicks items through
 * Head, closes any modal box on the UI thread, and reads results from the log, the registry
 * settings, the host's frame queue or the menu items' Enabled state.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DiagHead.Tests
{
    public class MainFormTests
    {
        [Fact]
        public void StartShowsVersionAndWritesDefaultSettings()
        {
            // A SignalQuality of 150 is stored before start, and the test expects it to read 70
            // afterwards.
            using (Head head = new Head("SignalQuality", 150))
            {
                Assert.Equal("IXVIVAN Diagnostic Head V1.0.0", Head.On(() => head.Form.Text));
                Assert.Equal(0, Head.Settings.GetValue("HeadType"));
                // The default colour is stored as the character code of '0', which is 48.
                Assert.Equal((int)'0', Head.Settings.GetValue("HeadColor"));
                Assert.Equal(70, Head.Settings.GetValue("SignalQuality"));
                Assert.Equal(999, Head.Settings.GetValue("Version"));
            }
        }

        [Fact]
        public void RunBroadcastsFreeWithTheHeadsSettings()
        {
            using (Head head = new Head())
            {
                head.Click("RunButton");
                Assert.Contains("UDP 255.255.255.255:1110 from 127.0.0.1:1110: CMD_MT_FREE", Head.Expect(" 127.0.0.1 0 101 70 255.0.0.0 0.0.0.0 ??? 0 1]")[0]);
                Assert.Contains("IP:127.0.0.1 MASK:255.0.0.0 GW:0.0.0.0", head.Log);
                Assert.Contains(head.Log, line => line.StartsWith("Using Network Adapter: "));
                Assert.False(head.Item("RunButton").Enabled);
            }
        }

        [Fact]
        public void RunWithoutAnAdapterOfThePrefixLogsTheErrorAndStaysStopped()
        {
            using (Head head = new Head("NetworkPrefix", "none."))
            {
                // The prefix "none." matches no adapter, so Run opens a box titled "Error" and
                // logs the message.
                Form box = head.ClickForBox("RunButton", "Error");
                Head.On(() => { box.Close(); return 0; });
                Assert.Equal("No enabled adapter with IP \"none.\" found!", head.Log.Last());
                Assert.True(head.Item("RunButton").Enabled);
                Assert.False(head.Item("StopButton").Enabled);
            }
        }

        [Fact]
        public void StopEndsTheBroadcastsAndEnablesRunAndOptions()
        {
            using (Head head = new Head())
            {
                head.Run();
                head.Click("StopButton");
                // After Stop no broadcasts may arrive for 1.5 s, and the log's last line is the
                // form's stop message.
                Head.ExpectNone("CMD_MT_FREE", 1500);
                Assert.Equal("...Stoped", head.Log.Last());
                Head.NoErrorBox();
                Assert.True(head.Item("RunButton").Enabled);
                Assert.True(head.Item("OptionsButton").Enabled);
            }
        }

        [Fact]
        public void OptionsOkSavesAndCancelKeeps()
        {
            using (Head head = new Head())
            {
                Form options = head.ClickForBox("OptionsButton", "Options");
                // The values are set and OK is clicked on the UI thread. The test then waits for
                // the dialog to hide before reading the registry.
                Head.On(() =>
                {
                    ((ComboBox)options.Controls["typeBox"]).SelectedIndex = 1;
                    ((NumericUpDown)options.Controls["sQbox"]).Value = 55;
                    ((NumericUpDown)options.Controls["verBox"]).Value = 123;
                    ((Button)options.Controls["okButton"]).PerformClick();
                    return 0;
                });
                Head.Until(() => !Head.On(() => options.Visible));
                Assert.Equal(1, Head.Settings.GetValue("HeadType"));
                Assert.Equal(55, Head.Settings.GetValue("SignalQuality"));
                Assert.Equal(123, Head.Settings.GetValue("Version"));

                options = head.ClickForBox("OptionsButton", "Options");
                // Cancel must leave the saved quality at 55 although the box showed 20.
                Head.On(() =>
                {
                    ((NumericUpDown)options.Controls["sQbox"]).Value = 20;
                    ((Button)options.Controls["closeButton"]).PerformClick();
                    return 0;
                });
                Head.Until(() => !Head.On(() => options.Visible));
                Assert.Equal(55, Head.Settings.GetValue("SignalQuality"));

                head.Click("RunButton");
                // The next broadcast carries model 101 and the saved quality 55.
                Head.Expect(" 101 55 ");
            }
        }

        [Fact]
        public void AboutShowsTheVersion()
        {
            using (Head head = new Head())
            {
                // The title is built as "About " plus the product name.
                Form about = head.ClickForBox("aboutToolStripMenuItem", "About IXVIVAN Diagnostic Head");
                Assert.Contains("Version 1.0.0", Head.On(() => about.Controls["infoLabel"].Text));
                Head.On(() => { about.Close(); return 0; });
            }
        }

        [Fact]
        public void CopyLogPutsTheLinesOnTheClipboard()
        {
            using (Head head = new Head())
            {
                head.Run();
                head.Click("StopButton");
                head.Click("copyLogToClipboardToolStripMenuItem");
                // Each log line is expected after a "\r\n", including the first. The clipboard is
                // read on the STA UI thread.
                Assert.Equal("\r\n" + string.Join("\r\n", head.Log), Head.On(() => Clipboard.GetText()));
            }
        }

        [Fact]
        public void ExitIsRefusedWhileRunningAndClosesWhenStopped()
        {
            using (Head head = new Head())
            {
                head.Run();
                // While running, Exit opens a "Can't close" box and the form stays visible. After
                // Stop, Exit disposes the form, so Head.Dispose returns early.
                Form warning = head.ClickForBox("exitToolStripMenuItem", "Can't close");
                Head.On(() => { warning.Close(); return 0; });
                Assert.True(Head.On(() => head.Form.Visible));
                head.Click("StopButton");
                head.Click("exitToolStripMenuItem");
                Assert.True(Head.On(() => head.Form.IsDisposed));
            }
        }
    }
}
