using System;
using System.Runtime.InteropServices;
using Xunit;

namespace WorkflowClient.Tests
{
    /// <summary>
    /// The library's jobs through WorkflowAppServer as the project joins it, against one
    /// stand-in server. Each test names its own provider, since records are shared by all sessions.
    /// </summary>
    public class WorkflowAppServerTests : IClassFixture<Servidor>
    {
        /// <summary>
        /// xUnit makes one Servidor for the whole class and hands it to each test's constructor.
        /// </summary>
        readonly Servidor servidor;

        public WorkflowAppServerTests(Servidor servidor)
        {
            this.servidor = servidor;
        }

        [Fact]
        public void ConnectsToTheNamedEndpoint_AndACallBeforeSetAppserverFails()
        {
            WorkflowAppServer cliente = servidor.Cliente("ana");
            Assert.Equal("ana", ((object[])Generic(cliente, new object[0]))[0]);
            // A fresh WorkflowAppServer that never got Set_Appserver is expected to fail with
            // COMException, for a data call and for the login alike.
            Assert.Throws<COMException>(() => new WorkflowAppServer().AS_GetProviderNames());
            Assert.Throws<COMException>(() => new WorkflowAppServer().ProgramLogin(new object[] { "ana" }, out _, out _));
        }

        [Fact]
        public void LoginReturnsTheServersCodeDataAndText()
        {
            WorkflowAppServer cliente = servidor.Cliente(null);
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana" }, out object datos, out string error));
            Assert.Equal("ana", ((object[])datos)[0]);
            // The second element is the server's login counter. It is shared with every other
            // session, so only its type can be checked.
            Assert.IsType<int>(((object[])datos)[1]);
            Assert.Equal("", error);

            // An empty user is a refusal returned as code 1 with text, not an exception.
            Assert.Equal(1, cliente.ProgramLogin(new object[] { "" }, out _, out error));
            Assert.Equal("Usuario no indicado", error);
            // A bare string in place of the object array is expected to be rejected with
            // COMException.
            Assert.Throws<COMException>(() => cliente.ProgramLogin("ana", out _, out _));
        }

        [Fact]
        public void ReadCallsSendTheConvertedInputAndReturnTheServersAnswers()
        {
            WorkflowAppServer cliente = servidor.Cliente("ana");
            object owner = null;
            cliente.AS_ApplyUpdates("lectura", "r1", -1, out _, ref owner);
            cliente.AS_ApplyUpdates("lectura", "r2", -1, out _, ref owner);

            Assert.Contains("lectura", ((string)cliente.AS_GetProviderNames()).Split(','));
            Assert.Equal(2, cliente.AS_GetParams("lectura", ref owner));

            object parametros = DBNull.Value;
            Assert.Equal("r1", cliente.AS_GetRecords("lectura", 1, out int leidos, 0, null, ref parametros, ref owner));
            Assert.Equal(1, leidos);
            Assert.Equal("|1|", owner);
            Assert.Equal("", parametros);

            parametros = 5;
            cliente.AS_GetRecords("lectura", -1, out leidos, 0, "select", ref parametros, ref owner);
            Assert.Equal(2, leidos);
            Assert.Equal("select|1|5", owner);
            Assert.Equal("", parametros);

            // DBNull Data is expected to reach the server as something that joins to the empty
            // string.
            Assert.Equal("", cliente.AS_DataRequest("lectura", DBNull.Value));
            Assert.Equal("a,b", cliente.AS_DataRequest("lectura", new object[] { "a", "b" }));
            Assert.Equal("fila", cliente.AS_RowRequest("lectura", "fila", 3, ref owner));
            Assert.Equal(3, owner);
        }

        [Fact]
        public void WritesAreReadBack()
        {
            WorkflowAppServer cliente = servidor.Cliente("ana");
            object owner = null;
            object parametros = "";
            Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates("escritura", "r1", -1, out int errores, ref owner));
            Assert.Equal(0, errores);
            cliente.AS_Execute("escritura", "r2", ref parametros, ref owner);

            // AS_Execute's CommandText is stored as a record too, so both writes come back in call
            // order, joined by a newline.
            Assert.Equal("r1\nr2", cliente.AS_GetRecords("escritura", -1, out int leidos, 0, "", ref parametros, ref owner));
            Assert.Equal(2, leidos);
        }

        [Fact]
        public void WorkflowCallsAnswerFromInputAndSession()
        {
            WorkflowAppServer cliente = servidor.Cliente("ana");
            cliente.AsignaEmpresa(new object[] { "EMP01" });
            // The output is user, then company from AsignaEmpresa, then the inputs in order.
            Assert.Equal(new object[] { "ana", "EMP01", "g1", 2 }, Generic(cliente, new object[] { "g1", 2 }));
            // DBNull input is expected to add a single "" after user and company.
            Assert.Equal(new object[] { "ana", "EMP01", "" }, Generic(cliente, DBNull.Value));

            // The server runs on the same machine, so a minute either way is enough tolerance.
            Assert.InRange(cliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            cliente.ActualizarSalidas("PROG1");
            cliente.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "p=1", "A", "ana", out object rutas);
            Assert.Equal(new object[] { "A/ana/P1?p=1", "A/ana/P2?p=1" }, rutas);
            Assert.Equal(3, cliente.GenerarRMT(new object[] { 1, 2, 3 }));

            Assert.Equal(0, cliente.EjecutarSQL(new object[] { "select 1", 5 }, out object salida, out string error));
            // The 1 counts the inputs after the statement: { "select 1", 5 } has one.
            Assert.Equal(new object[] { "select 1", 1 }, salida);
            Assert.Equal("", error);
            // An empty statement is a refusal with code 1 and text, not an exception.
            Assert.Equal(1, cliente.EjecutarSQL(new object[] { "" }, out _, out error));
            Assert.Equal("Sentencia SQL vacía", error);
        }

        [Fact]
        public void ServerFaultBecomesComExceptionWithoutReconnect()
        {
            // A reconnect would replay a login that was never made, and report the login's error.
            WorkflowAppServer cliente = servidor.Cliente(null);
            // The server fault's text is expected to become the COMException's message unchanged.
            COMException error = Assert.Throws<COMException>(() => cliente.AS_GetProviderNames());
            Assert.Equal("Sesión sin ingreso: llame primero a ProgramLogin", error.Message);
        }

        [Fact]
        public void DisposeClosesTheChannel_AndDoesNothingWithoutOne()
        {
            // Dispose on a client that has no channel must not throw.
            new WorkflowAppServer().Dispose();
            WorkflowAppServer cliente = servidor.Cliente("ana");
            cliente.Dispose();
            // After Dispose, a call is expected to fail with COMException.
            Assert.Throws<COMException>(() => cliente.GenerarRMT(new object[] { 1 }));
        }

        /// <summary>
        /// Keeps only Generic's out array and drops its return value.
        /// </summary>
        internal static object Generic(WorkflowAppServer cliente, object entrada)
        {
            cliente.Generic(entrada, out object salida);
            return salida;
        }
    }

    /// <summary>
    /// Restarts and suspends their own stand-in server, so they run apart from the others.
    /// </summary>
    public class ReconnectTests
    {
        [Fact]
        public void DroppedConnectionReplaysTheLastLoginAndRetries()
        {
            using Servidor servidor = new Servidor();
            WorkflowAppServer cliente = servidor.Cliente("ana");
            cliente.AsignaEmpresa(new object[] { "EMP01" });
            // bob logs in successfully, then makes a refused login. The test expects the client to
            // remember that last attempt with its empty user.
            WorkflowAppServer rechazado = servidor.Cliente("bob");
            rechazado.ProgramLogin(new object[] { "" }, out _, out _);

            // Killing and restarting the process on the same port drops every session and the
            // in-memory records.
            servidor.Detiene();
            servidor.Inicia();

            // The company is gone: the call ran on a new session.
            Assert.Equal(new object[] { "ana", "", "g1" }, WorkflowAppServerTests.Generic(cliente, new object[] { "g1" }));
            // Replaying bob's last login (the empty user) is refused, and the refusal text is
            // expected to surface as the message.
            COMException error = Assert.Throws<COMException>(() => rechazado.GenerarRMT(new object[] { 1 }));
            Assert.Equal("Usuario no indicado", error.Message);
        }
    }

    public class TimeoutTests
    {
        [Fact]
        public void UnansweredCallEndsInSessionExpired()
        {
            using Servidor servidor = new Servidor();
            WorkflowAppServer cliente = servidor.Cliente("ana");
            // SIGSTOP freezes the server. The connection stays open but no reply comes, so the
            // call has to time out.
            servidor.Senal("STOP");
            try
            {
                COMException error = Assert.Throws<COMException>(() => cliente.GenerarRMT(new object[] { 1 }));
                // The expected message is the exception type's full name directly followed by the
                // session-expired text, with nothing between them.
                Assert.Equal("System.TimeoutException" + "Su Sesión ha expirado, por favor ingrese nuevamente", error.Message);
            }
            finally
            {
                // Resumes the frozen process even when the assertion fails, before Servidor is
                // disposed.
                servidor.Senal("CONT");
            }
            // The channel is faulted now: Dispose aborts it instead of closing.
            cliente.Dispose();
        }
    }
}
