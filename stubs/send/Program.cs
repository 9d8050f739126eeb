// Stands in for the lighting console: replays packets to UDP port 38998 on this machine.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// One packet a line in hex, from the files given or from standard input. Empty lines and lines
/// starting with '#' are skipped; spaces inside a line are ignored.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        using (UdpClient udp = new UdpClient())
        {
            IPEndPoint to = new IPEndPoint(IPAddress.Loopback, 38998);
            bool ok = true;
            if (args.Length == 0)
                ok = Send(udp, to, Console.In, "stdin");
            foreach (string file in args)
            {
                using (StreamReader reader = File.OpenText(file))
                    ok &= Send(udp, to, reader, file);
            }
            return ok ? 0 : 1;
        }
    }

    static bool Send(UdpClient udp, IPEndPoint to, TextReader reader, string name)
    {
        bool ok = true;
        string line;
        for (int n = 1; (line = reader.ReadLine()) != null; n++)
        {
            line = line.Replace(" ", "").Replace("\t", "");
            if (line.Length == 0 || line[0] == '#')
                continue;
            try
            {
                byte[] packet = Convert.FromHexString(line);
                udp.Send(packet, packet.Length, to);
                Thread.Sleep(2);
            }
            catch (FormatException)
            {
                Console.Error.WriteLine(name + ":" + n + ": not hex");
                ok = false;
            }
        }
        return ok;
    }
}
