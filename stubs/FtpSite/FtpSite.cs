// Stand-in for the support FTP site that the server program reaches (server upgrades, backups sent
// to support): a plain FTP server on this machine serving one folder. It answers the commands that
// FtpWebRequest sends for a download, an upload or a list of names (passive mode) and accepts any user.
// Start: mono FtpSite.exe <folder> [port]   (the server's setting JalvaVel.FTPAddress points at it)
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace FtpSite
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string root = Path.GetFullPath(args.Length > 0 ? args[0] : ".");
            int port = args.Length > 1 ? int.Parse(args[1]) : 2121;
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("FTP site on ftp://127.0.0.1:" + port + "/ serving " + root);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client, root)) { IsBackground = true }.Start();
            }
        }

        private static void Serve(TcpClient client, string root)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            using (StreamReader reader = new StreamReader(stream, Encoding.ASCII))
            using (StreamWriter writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" })
            {
                TcpListener passive = null;
                writer.WriteLine("220 FTP site ready");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    int space = line.IndexOf(' ');
                    string command = (space < 0 ? line : line.Substring(0, space)).ToUpperInvariant();
                    string argument = space < 0 ? "" : line.Substring(space + 1);
                    string path = Path.Combine(root, Path.GetFileName(argument.TrimStart('/')));
                    switch (command)
                    {
                        case "USER": writer.WriteLine("331 Password required"); break;
                        // Any password is accepted here. A real FTP server checks the credentials
                        // and answers 530 when the login fails.
                        case "PASS": writer.WriteLine("230 Logged in"); break;
                        case "SYST": writer.WriteLine("215 UNIX Type: L8"); break;
                        case "PWD": writer.WriteLine("257 \"/\""); break;
                        // CWD succeeds for any folder without changing anything, and 342 keeps
                        // only the file name. Every file therefore lives in the one root folder,
                        // unlike a server with real directories.
                        case "CWD": writer.WriteLine("250 OK"); break;
                        case "TYPE": writer.WriteLine("200 Type set"); break;
                        case "OPTS": writer.WriteLine("200 OK"); break;
                        case "NOOP": writer.WriteLine("200 OK"); break;
                        case "SIZE":
                            if (File.Exists(path)) writer.WriteLine("213 " + new FileInfo(path).Length);
                            else writer.WriteLine("550 No such file");
                            break;
                        case "PASV":
                            passive = new TcpListener(IPAddress.Loopback, 0);
                            passive.Start();
                            int dataPort = ((IPEndPoint)passive.LocalEndpoint).Port;
                            writer.WriteLine("227 Entering Passive Mode (127,0,0,1," + (dataPort >> 8) + "," + (dataPort & 255) + ")");
                            break;
                        case "NLST":
                        case "RETR":
                        case "STOR":
                            if (passive == null) { writer.WriteLine("425 Use PASV first"); break; }
                            if (command == "RETR" && !File.Exists(path)) { writer.WriteLine("550 No such file"); passive.Stop(); passive = null; break; }
                            writer.WriteLine("150 Opening data connection");
                            using (TcpClient data = passive.AcceptTcpClient())
                            using (NetworkStream dataStream = data.GetStream())
                            {
                                if (command == "NLST")
                                    foreach (string file in Directory.GetFiles(root))
                                    {
                                        byte[] name = Encoding.UTF8.GetBytes(Path.GetFileName(file) + "\r\n");
                                        dataStream.Write(name, 0, name.Length);
                                    }
                                else if (command == "RETR")
                                    using (FileStream file = File.OpenRead(path)) file.CopyTo(dataStream);
                                else
                                    using (FileStream file = File.Create(path)) dataStream.CopyTo(file);
                            }
                            passive.Stop();
                            passive = null;
                            writer.WriteLine("226 Transfer complete");
                            break;
                        case "QUIT": writer.WriteLine("221 Bye"); return;
                        default: writer.WriteLine("502 Command not implemented"); break;
                    }
                }
            }
        }
    }
}
