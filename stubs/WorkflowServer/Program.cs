// Stand-in for the workflow application server, which can't be had here. It hosts IWorkflowService
// over NetTcpBinding without security, one instance per session, and computes every answer from what
// it was sent and from its session. It runs no SQL and keeps each provider's records in memory.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using WorkflowClient.ServiceReference;

namespace WorkflowServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class WorkflowService : IWorkflowService
    {
        /// <summary>
        /// Each provider's records, shared by all sessions.
        /// </summary>
        static readonly Dictionary<string, List<string>> registros = new Dictionary<string, List<string>>();
        static int sesiones;

        string usuario;
        string empresa = "";

        static void Main(string[] args)
        {
            string direccion = "net.tcp://localhost:" + args[0] + "/" + args[1];
            ServiceHost host = new ServiceHost(typeof(WorkflowService));
            host.AddServiceEndpoint(typeof(IWorkflowService), new NetTcpBinding(SecurityMode.None), direccion);
            host.Description.Behaviors.Add(new Fallas());
            host.Open();
            Console.WriteLine("Listening on " + direccion);
            Thread.Sleep(Timeout.Infinite);
        }

        void ValidaSesion()
        {
            if (usuario == null)
                throw new FaultException("Sesión sin ingreso: llame primero a ProgramLogin");
        }

        /// <summary>
        /// Callers hold the lock on registros.
        /// </summary>
        static List<string> Registros(string ProviderName)
        {
            if (!registros.ContainsKey(ProviderName))
                registros[ProviderName] = new List<string>();
            return registros[ProviderName];
        }

        static void Agrega(string ProviderName, object registro)
        {
            lock (registros)
                Registros(ProviderName).Add(Convert.ToString(registro));
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string lsUsuario = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            if (lsUsuario == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario no indicado";
                return 1;
            }
            usuario = lsUsuario;
            pDataOUT = new object[] { usuario, Interlocked.Increment(ref sesiones) };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ValidaSesion();
            Agrega(ProviderName, Delta);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            ValidaSesion();
            List<string> lista;
            lock (registros)
                lista = Registros(ProviderName).Take(Count == -1 ? int.MaxValue : Count).ToList();
            RecsOut = lista.Count;
            OwnerData = (CommandText ?? "<null>") + "|" + Params.Length + "|" + string.Join(",", Params);
            return string.Join("\n", lista);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            ValidaSesion();
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            ValidaSesion();
            lock (registros)
                return string.Join(",", registros.Keys.OrderBy(k => k));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            ValidaSesion();
            lock (registros)
                return Registros(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            ValidaSesion();
            OwnerData = RequestType;
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            ValidaSesion();
            Agrega(ProviderName, CommandText);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            ValidaSesion();
            pDataOUT = new object[] { usuario, empresa }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            ValidaSesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            ValidaSesion();
            Console.WriteLine("ActualizarSalidas " + usuario + ": " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            ValidaSesion();
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            ValidaSesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            ValidaSesion();
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            ValidaSesion();
            string lsSentencia = pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            if (lsSentencia == "")
            {
                pDataOUT = new object[0];
                pStError = "Sentencia SQL vacía";
                return 1;
            }
            pDataOUT = new object[] { lsSentencia, pDataIN.Length - 1 };
            pStError = "";
            return 0;
        }
    }

    /// <summary>
    /// Mono's own fault replies carry neither the FaultException's text nor RelatesTo, so the
    /// client never matches them to its call. This writes the fault with both.
    /// </summary>
    class Fallas : IServiceBehavior, IErrorHandler
    {
        public void ApplyDispatchBehavior(ServiceDescription description, ServiceHostBase host)
        {
            foreach (ChannelDispatcher dispatcher in host.ChannelDispatchers)
                dispatcher.ErrorHandlers.Add(this);
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            fault = Message.CreateMessage(version, MessageFault.CreateFault(new FaultCode("Sender"), error.Message), "http://www.w3.org/2005/08/addressing/soap/fault");
            fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
        }

        public bool HandleError(Exception error)
        {
            return true;
        }

        public void AddBindingParameters(ServiceDescription description, ServiceHostBase host, Collection<ServiceEndpoint> endpoints, BindingParameterCollection parameters)
        {
        }

        public void Validate(ServiceDescription description, ServiceHostBase host)
        {
        }
    }
}
