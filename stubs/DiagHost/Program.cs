// Stand-in for the diagnostic host program that drives a DiagHead: it plays the host on the address
// given as its argument, prints every frame that the head sends it, answers CMD_MT_KEEPALIVE and
// sends the commands typed on its input as "NAME [data]" (or a 4-digit hex code in place of a name).
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DiagHead;

namespace DiagHost
{
    public class Host
    {
        public readonly BlockingCollection<string> Frames = new BlockingCollection<string>();
        private readonly Socket udp = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        private readonly TcpListener listener;
        private IPAddress head;
        private Socket tcp;

        public Host(IPAddress address)
        {
            udp.Bind(new IPEndPoint(address, 1110));
            Socket broadcast = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            broadcast.Bind(new IPEndPoint(IPAddress.Broadcast, 1110));
            Socket adc = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            adc.Bind(new IPEndPoint(address, 1112));
            listener = new TcpListener(address, 1111);
            listener.Start();
            foreach (Socket s in new[] { udp, broadcast, adc })
                Start(() => ReceiveUDP(s));
            Start(AcceptTCP);
        }

        private static void Start(ThreadStart work)
        {
            new Thread(work) { IsBackground = true }.Start();
        }

        private void ReceiveUDP(Socket socket)
        {
            byte[] buf = new byte[1024];
            while (true)
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                socket.ReceiveFrom(buf, ref from);
                head = ((IPEndPoint)from).Address;
                if (Print("UDP " + socket.LocalEndPoint + " from " + from, buf) == (int)eCommands.CMD_MT_KEEPALIVE)
                    udp.SendTo(CommandsClass.MakeCmd(eHeadTypes.BASIC, (int)eRespCommands.RESP_KEEPALIVE, "", ""), from);
            }
        }

        private void AcceptTCP()
        {
            while (true)
            {
                Socket s = listener.AcceptSocket();
                tcp = s;
                Frames.Add("TCP connection from " + s.RemoteEndPoint);
                byte[] buf = new byte[1024];
                int size = 0, len;
                while ((len = s.Receive(buf, size, buf.Length - size, SocketFlags.None)) > 0)
                {
                    size += len;
                    int frameLen;
                    while (size >= 11 && size >= (frameLen = Convert.ToInt32(Encoding.ASCII.GetString(buf, 3, 4), 16)))
                    {
                        Print("TCP from " + s.RemoteEndPoint, buf);
                        size -= frameLen;
                        Array.Copy(buf, frameLen, buf, 0, size);
                    }
                }
                Frames.Add("TCP connection closed");
                s.Close();
            }
        }

        private int Print(string from, byte[] buf)
        {
            int len = Convert.ToInt32(Encoding.ASCII.GetString(buf, 3, 4), 16);
            int code = Convert.ToInt32(Encoding.ASCII.GetString(buf, 7, 4), 16);
            string name = Enum.IsDefined(typeof(eCommands), code) ? ((eCommands)code).ToString()
                : Enum.IsDefined(typeof(eRespCommands), code) ? ((eRespCommands)code).ToString() : code.ToString("X4");
            Frames.Add(from + ": " + name + " [" + Encoding.ASCII.GetString(buf, 11, len - 16) + "]");
            return code;
        }

        // Sends "NAME [data]": the UDP commands to port 1110 of the head's address, the rest over TCP.
        public void Send(string line)
        {
            string[] parts = line.Split(new[] { ' ' }, 2);
            int code;
            eCommands cmd;
            if (Enum.TryParse(parts[0], out cmd))
                code = (int)cmd;
            else
                code = int.Parse(parts[0], NumberStyles.HexNumber);
            byte[] frame = CommandsClass.MakeCmd(eHeadTypes.BASIC, code, parts[0], parts.Length > 1 ? parts[1] : "");
            cmd = (eCommands)code;
            if (cmd == eCommands.CMD_MT_TEST || cmd == eCommands.CMD_MT_SETCOLOR || cmd == eCommands.CMD_MT_SETIPNR || cmd == eCommands.CMD_MT_CONNECT)
                udp.SendTo(frame, new IPEndPoint(head, 1110));
            else
                tcp.Send(frame);
        }

        public void CloseTCP()
        {
            tcp.Close();
        }

        static void Main(string[] args)
        {
            Host host = new Host(IPAddress.Parse(args.Length > 0 ? args[0] : "127.0.0.2"));
            Start(() => { foreach (string s in host.Frames.GetConsumingEnumerable()) Console.WriteLine(s); });
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    if (line.Trim() != "")
                        host.Send(line);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }
    }
}
