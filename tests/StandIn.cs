/*
 * Starts AppServer.exe from the test's base directory as a mono child process and keeps it running
 * until Stop or Dispose. The constructor picks a free loopback port once, so every later Start
 * reuses that Address. Start waits for the server's first output line, and later prints can be
 * read one line at a time through ReadLine.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using KNmRecinBD;

namespace KNmRecinBD.Tests
{
    /// <summary>The stand-in application server of stubs/AppServer, run as a child mono process on localhost.</summary>
    public sealed class StandIn : IDisposable
    {
        public const string Service = "KNmRecinWCF", User = "usuario", Password = "clave";
        public readonly string Address;
        Process process;

        public StandIn()
        {
            // Port 0 lets the system choose a free port, and the listener is stopped again so the
            // child process can bind it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Address = "localhost:" + ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Start(Password);
        }

        public void Start(string password)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppServer.exe");
            process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + Address + " " + Service + " " + User + " " + password)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Blocks until the server prints its line after host.Open, so no call is made before
            // it listens.
            ReadLine();
        }

        public string ReadLine()
        {
            return process.StandardOutput.ReadLine();
        }

        public void Stop()
        {
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit();
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>A KNmRecin connected to this server and logged in, as a COM client sets it up.</summary>
        public KNmRecin Connect()
        {
            KNmRecin recin = new KNmRecin();
            recin.Set_Appserver(Address, Service);
            object dataOut;
            string error;
            recin.ProgramLogin(new object[] { User, Password }, out dataOut, out error);
            return recin;
        }
    }
}
