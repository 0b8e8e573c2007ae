using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using WorkflowClient;

namespace WorkflowClient.Tests
{
    /// <summary>
    /// Runs the stand-in server from stubs/ under mono on a free loopback port, as its own process.
    /// </summary>
    public sealed class Servidor : IDisposable
    {
        public const string Ruta = "Workflow";
        public readonly int Puerto;
        Process proceso;

        public Servidor()
        {
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            Puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            Inicia();
        }

        public void Inicia()
        {
            string exe = typeof(Servidor).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "WorkflowServer").Value;
            ProcessStartInfo info = new ProcessStartInfo("mono", new[] { exe, Puerto.ToString(), Ruta });
            info.RedirectStandardOutput = true;
            proceso = Process.Start(info);
            // The server prints one line once it listens.
            if (proceso.StandardOutput.ReadLine() == null)
                throw new InvalidOperationException("the stand-in server did not start");
        }

        public void Detiene()
        {
            proceso.Kill();
            proceso.WaitForExit();
        }

        public void Senal(string senal)
        {
            Process.Start("kill", "-" + senal + " " + proceso.Id).WaitForExit();
        }

        /// <summary>
        /// Does the COM caller's part: Set_Appserver, then ProgramLogin when a user is given.
        /// </summary>
        public WorkflowAppServer Cliente(string usuario)
        {
            WorkflowAppServer cliente = new WorkflowAppServer();
            cliente.Set_Appserver("localhost:" + Puerto, Ruta);
            if (usuario != null)
                Xunit.Assert.Equal(0, cliente.ProgramLogin(new object[] { usuario }, out _, out _));
            return cliente;
        }

        public void Dispose()
        {
            Detiene();
        }
    }
}
