using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace DiagHead.Tests
{
    // The host's commands, sent by the test playing the host on 127.0.0.2 to the running head.
    public class HostCommandTests
    {
        [Fact]
        public void TestSwitchesTheLedOnThenOff()
        {
            using (Head head = new Head())
            {
                head.Run();
                ToolStripItem led = Head.On(() => ((StatusStrip)head.Form.Controls["StatusStrip"]).Items["LedStatus"]);
                HashSet<Image> images = new HashSet<Image>();
                Head.Host.Send("CMD_MT_TEST");
                // Samples the LED image off the UI thread every 5 ms for at least a second. The
                // set keeps each distinct Image object, and exactly three are expected.
                for (int i = 0; i < 200; i++, System.Threading.Thread.Sleep(5))
                    images.Add(led.Image);
                Assert.Contains("Received CMD_MT_TEST", head.Log);
                Assert.Equal(3, images.Count);
                // Every LED change must have been marshalled to the UI thread.
                Assert.False(head.StatusChangedOffUIThread);
            }
        }

        [Fact]
        public void SetColorSavesAndAnswersTheColour()
        {
            using (Head head = new Head())
            {
                head.Run();
                // Send splits only at the first space, so the data is "   5" with leading spaces,
                // and the head still reads colour 5.
                Head.Host.Send("CMD_MT_SETCOLOR    5");
                Head.Expect("RESP_SETCOLOR [127.0.0.1 5]");
                // The colour is stored as its character code, so '5' reads back as 53.
                Assert.Equal((int)'5', Head.Settings.GetValue("HeadColor"));
                // The next broadcast carries the new colour as the third field, after the computer
                // name and the IP.
                Head.Expect("CMD_MT_FREE [" + SystemInformation.ComputerName + " 127.0.0.1 5 ");
            }
        }

        [Fact]
        public void SetIPNrAnswersToTheSendersPort1110()
        {
            using (Head head = new Head())
            {
                head.Run();
                Head.Host.Send("CMD_MT_SETIPNR");
                // The reply must reach the host's port 1110 from the head's port 1110.
                Assert.StartsWith("UDP 127.0.0.2:1110 from 127.0.0.1:1110: RESP_SETIPNR [000.000.000.000 000.000.000.000 ", Head.Expect("RESP_SETIPNR")[0]);
            }
        }

        /// <summary>
        /// After CMD_MT_CONNECT the head answers with its IP followed by the host's data, over UDP.
        /// It also opens TCP to the host, and its status then reads "Connected".
        /// </summary>
        private static void Connect(Head head)
        {
            head.Run();
            Head.Host.Send("CMD_MT_CONNECT HOSTDATA 7");
            string[] frames = Head.Expect("RESP_CONNECT [127.0.0.1 HOSTDATA 7]", "TCP connection from 127.0.0.1");
            Assert.StartsWith("UDP 127.0.0.2:1110 from 127.0.0.1:1110", frames[0]);
            Head.Until(() => head.Status == "Connected");
        }

        [Fact]
        public void ConnectThatFailsStopsTheHead()
        {
            using (Head head = new Head())
            using (Socket other = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                head.Run();
                // CMD_MT_CONNECT from 127.0.0.3, where no host listens on TCP port 1111.
                other.Bind(new IPEndPoint(IPAddress.Parse("127.0.0.3"), 1110));
                // This is MakeCmd(BASIC, CMD_MT_CONNECT, ..., "HOSTDATA 7"): length 0x1A, code
                // 0006, checksum 1226 = 0x04CA. It is sent from another socket because the Host's
                // socket is bound to 127.0.0.2.
                other.SendTo(Encoding.ASCII.GetBytes("#00001A0006HOSTDATA 704CA\r"), new IPEndPoint(IPAddress.Loopback, 1110));
                Form box = Head.Until(() => Head.On(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Error!!!")));
                // The error box belongs to the UI thread, so it is closed through its own Invoke.
                box.Invoke(new Action(box.Close));
                // The failed connect must leave the head stopped: no broadcasts, and Run enabled
                // again.
                Head.ExpectNone("CMD_MT_FREE", 1500);
                Assert.True(head.Item("RunButton").Enabled);
            }
        }

        [Fact]
        public void SessionCommandsOverTCP()
        {
            using (Head head = new Head())
            {
                Connect(head);
                // No CMD_MT_FREE broadcasts may go out while the head is connected.
                Head.ExpectNone("CMD_MT_FREE", 1500);

                // The test expects the six fields to be logged as "13-12-26 13:45:10".
                Head.Host.Send("CMD_MT_SETTIME 13 45 10 13 12 26");
                head.WaitLog("13-12-26 13:45:10");

                Head.Host.Send("CMD_MT_GETVERSION");
                // The reply carries the default Version setting of 999 and comes back over TCP.
                Assert.Contains("TCP from 127.0.0.1", Head.Expect("RESP_GETVERSION [999]")[0]);

                // The head sends CMD_MT_KEEPALIVE to the host's UDP port 1110. The host's receive
                // loop answers with RESP_KEEPALIVE, which the head logs.
                Head.Host.Send("CMD_MT_STARTKEEPALIVE 1 200");
                Assert.StartsWith("UDP 127.0.0.2:1110", Head.Expect("CMD_MT_KEEPALIVE")[0]);
                head.WaitLog("Received RESP_KEEPALIVE");
                Head.Host.Send("CMD_MT_STOPKEEPALIVE");
                Head.ExpectNone("CMD_MT_KEEPALIVE", 800);

                Head.Host.Send("CMD_MT_ACTIVATEMESTECHNIC");
                Head.Expect("RESP_ACTIVATEMESTECHNIC [0]");
                Head.Host.Send("CMD_MT_CLOSEMESTECHNIC");
                head.WaitLog("Received CMD_MT_CLOSEMESTECHNIC");

                Head.Host.Send("CMD_MT_ADCREQUEST");
                // The ADC answer goes to the host's separate UDP port 1112, not to 1110.
                Assert.StartsWith("UDP 127.0.0.2:1112", Head.Expect("RESP_ADCREQUEST [2 4107   12000 12000 120000 12000 12000 12000 12000 7 ]")[0]);

                Head.Host.Send("CMD_MT_ACTIVATERMP 5");
                head.WaitLog("Received CMD_MT_ACTIVATERMP with param = 5");

                // Two spaces make the data " My Host " with leading and trailing spaces, and the
                // log must still show the name.
                Head.Host.Send("CMD_MT_CONNECTEDHOST  My Host ");
                head.WaitLog("My Host");

                // "0FFF" is no command name, so Send parses it as hex 0x0FFF. The head logs the
                // code without leading zeros.
                Head.Host.Send("0FFF");
                head.WaitLog("Received unknown command with code FFF");
            }
        }

        [Fact]
        public void DisconnectByCommandOrByTheHostResumesTheBroadcasts()
        {
            using (Head head = new Head())
            {
                Connect(head);
                // CMD_MT_DISCONNECT makes the head close TCP. The status change must happen on the
                // UI thread, and the broadcasts resume.
                Head.Host.Send("CMD_MT_DISCONNECT");
                Head.Expect("TCP connection closed");
                Head.Until(() => head.Status == "Disconnected");
                Assert.False(head.StatusChangedOffUIThread);
                Head.Expect("CMD_MT_FREE");

                Head.Host.Send("CMD_MT_CONNECT HOSTDATA 7");
                Head.Expect("TCP connection from 127.0.0.1");
                // The host closes its own side this time. The head must log it, resume
                // broadcasting without an error box, and stay running with Run disabled.
                Head.Host.CloseTCP();
                head.WaitLog("Closed TCP connection to host 127.0.0.2");
                Head.Expect("CMD_MT_FREE");
                Head.NoErrorBox();
                Assert.False(head.Item("RunButton").Enabled);
            }
        }
    }
}
