/*
 * Bridges COM clients to a WCF service. Each public method turns COM variants into the object
 * arrays the service contract expects, forwards the call over the channel held in com, and maps
 * failures to COMException. Callers must first call Set_Appserver to build the channel and then
 * ProgramLogin, whose input is kept so that InicializaServer can later rebuild the channel and log
 * in again. Every forwarding method except ProgramLogin handles a CommunicationException this way
 * and then repeats its call once; service faults, timeouts and other errors are rethrown as
 * COMException. Set_Appserver and Dispose share the closing or aborting of the current channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;
using WorkflowClient.ServiceReference;
using KactusDiscovery;

namespace WorkflowClient
{
    /// <summary>
    /// Registered for COM with a fixed class GUID and the ProgID below. AutoDual also generates a
    /// class interface from the public members, so that interface's layout changes whenever public
    /// members are added, removed or reordered.
    /// </summary>
    [ComVisible(true)]
    [Guid("7B727868-C04E-48F2-9C39-30917A88A426")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KWfNdocuBD.KWfNdocu")]
    public class WorkflowAppServer : IWorkflowAppServer, IAppServer, IDisposable
    {
        /// <summary>
        /// Current service proxy, cast to IClientChannel or ICommunicationObject for state checks,
        /// Close and Abort. It stays null until Set_Appserver runs, and a call made before that
        /// fails with a NullReferenceException, which the last catch reports as a COMException
        /// starting with System.NullReferenceException.
        /// </summary>
        IWorkflowService com;
        /// <summary>
        /// On a timeout this text is appended directly after the exception type name, with no
        /// separator: for example, System.TimeoutException immediately followed by this sentence.
        /// </summary>
        private string Message = "Su Sesión ha expirado, por favor ingrese nuevamente";

        /// <summary>
        /// Leaves com unset. A COM client must call Set_Appserver and then ProgramLogin before it
        /// calls any other member.
        /// </summary>
        public WorkflowAppServer()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the stored server and path and replays the last login input.
        /// It works only after Set_Appserver and ProgramLogin have each run once. A nonzero login
        /// result throws a COMException that carries the error text the service returned.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_server, g_path);
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) != 0)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }

        #region IAppServer Members
        /// <summary>
        /// Input of the last ProgramLogin call, kept so InicializaServer can log in again on a new
        /// channel.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Filled when InicializaServer replays the login; InicializaServer reads only g_Txterror,
        /// to build its exception when the replayed login fails.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Set by Set_Appserver and reused by InicializaServer to rebuild a channel to the same
        /// endpoint.
        /// </summary>
        string g_server;
        string g_path;

        /// <summary>
        /// Forwards an update packet to the service. The same shape repeats in each forwarding
        /// method below: one call, then on a CommunicationException one reconnect and one repeated
        /// call. An exception thrown by the repeated call is not caught by the sibling handlers and
        /// reaches the COM caller unchanged.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors,out int ErrorCount, ref object OwnerData)
        {
            object lo_Resultado;
            try
            {
                lo_Resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM interop passes to the caller as a
                // Null variant rather than an Empty one.
                if (lo_Resultado == null)
                    return DBNull.Value;
                else
                    return lo_Resultado;
            }
            #region catch
            catch (System.ServiceModel.FaultException err)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // ahead of the next one; otherwise a fault returned by the service would trigger a
                // reconnect instead of being passed on as its message.
                throw new System.Runtime.InteropServices.COMException(err.Message);
            }
            catch (CommunicationException)
            {
                //Se vuelven a instanciar los proxies
                InicializaServer();
                // The repeated call runs on the channel InicializaServer has just built, and its
                // null result gets the same DBNull mapping.
                lo_Resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (lo_Resultado == null)
                    return DBNull.Value;
                else
                    return lo_Resultado;
            }
            catch (TimeoutException exTimeout)
            {
                // Timeouts are not retried. The message is the exception type name followed by
                // Message, without the exception's own text.
                throw new System.Runtime.InteropServices.COMException(exTimeout.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                // Any other failure inside the try, such as a null com, is reported as the
                // exception type name followed by its message.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
            #endregion
        }

        /// <summary>
        /// Adapts COM arguments before fetching records: a null CommandText becomes an empty
        /// string, and Params always reaches the service as an object array.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object resultado;
            object[] a;

            if (CommandText == null)
                CommandText = "";

            if (Params is System.DBNull)
                Params = "";

            // Worked cases: Params = DBNull first becomes "" and is then wrapped as a = { "" };
            // Params = 5 gives a = { 5 }; an object[] is passed unchanged.
            if (Params is object[] && !(Params is System.DBNull))
                a = (object[])Params;
            else
            {
                a = new object[1];
                a[0] = Params;
            }

            try
            {
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref a, ref OwnerData);
                // After a successful call Params is reset to an empty string, so the COM caller
                // does not receive whatever the service returned through ref a.
                Params = "";
                return resultado;
            }
            #region catch
            catch (System.ServiceModel.FaultException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.Message);
            }
            catch (CommunicationException)
            {
                //Se vuelven a instanciar los proxies
                InicializaServer();
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref a, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (TimeoutException exTimeout)
            {
                throw new System.Runtime.InteropServices.COMException(exTimeout.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
            #endregion
        }

        /// <summary>
        /// Data must be DBNull or an object array. The cast runs before the try, so a value of
        /// another type throws InvalidCastException straight to the caller instead of a
        /// COMException, while null passes through as a null array.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] a;
            if (!(Data is System.DBNull))
                a = (object[])Data;
            else
            {
                // DBNull is sent as a one-element array holding an empty string.
                a = new object[1];
                a[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, a);
            }
            #region catch
            catch (System.ServiceModel.FaultException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.Message);
            }
            catch (CommunicationException)
            {
                //Se vuelven a instanciar los proxies
                InicializaServer();
                return com.AS_DataRequest(ProviderName, a);
            }
            catch (TimeoutException exTimeout)
            {
                throw new System.Runtime.InteropServices.COMException(exTimeout.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
            #endregion
        }

        /// <summary>
        /// Takes no arguments to adapt, so only the call and the shared reconnect and error mapping
        /// remain.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            #region catch
            catch (System.ServiceModel.FaultException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.Message);
            }
            catch (CommunicationException)
            {
                //Se vuelven a instanciar los proxies
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException exTimeout)
            {
                throw new System.Runtime.InteropServices.COMException(exTimeout.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
            #endregion
        }

        /// <summary>
        /// OwnerData is passed by reference through the proxy, so the value the service sends back
        /// in it is handed back to the COM caller.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
                #region catch
            catch (System.ServiceModel.FaultException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.Message);
            }
            catch (CommunicationException)
            {
                //Se vuelven a instanciar los proxies
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException exTimeout)
            {
                throw new System.Runtime.InteropServices.COMException(exTimeout.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
            #endregion
        }

        /// <summary>
        /// Row is passed to the service as the COM caller gave it; only OwnerData comes back by
        /// reference.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            #region catch
            catch (System.ServiceModel.FaultException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.Message);
            }
            catch (CommunicationException)
            {
                //Se vuelven a instanciar los proxies
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException exTimeout)
            {
                throw new System.Runtime.InteropServices.COMException(exTimeout.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
            #endregion
        }

        /// <summary>
        /// Unlike AS_GetRecords, Params is neither adapted nor reset here, so the service sees the
        /// COM value as it is and the caller receives whatever comes back in it.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            #region catch
            catch (System.ServiceModel.FaultException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.Message);
            }
            catch (CommunicationException)
            {
                //Se vuelven a instanciar los proxies
                InicializaServer();
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (TimeoutException exTimeout)
            {
                throw new System.Runtime.InteropServices.COMException(exTimeout.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
            #endregion
        }

        #endregion
        #region IAppServer Members

        /// <summary>
        /// Logs in on the current channel. p_data_in is stored before the call, even if the call
        /// then fails. It must be an object array; otherwise the cast failure is reported as a
        /// COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] DataOut;
                int liResult = com.ProgramLogin((object[])p_data_in, out DataOut, out p_txtError);
                p_data_out = DataOut;
                return liResult;
            }
            #region catch
            catch (FaultException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.Message);
            }
            catch (CommunicationException ex)
            {
                // No reconnect is tried here, because InicializaServer itself calls this method. A
                // communication failure during login is reported as a COMException with the
                // exception message, whichever branch is taken.
                if (((IClientChannel)com).State == CommunicationState.Opened)
                    throw new System.Runtime.InteropServices.COMException(ex.Message);
                else
                    throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (TimeoutException exTimeout)
            {
                // Errors from this method carry only the exception text, without the type name
                // prefix the other methods add.
                throw new System.Runtime.InteropServices.COMException(exTimeout.Message);
            }
            catch (Exception ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            #endregion
        }

        #endregion
        #region IWorkflowAppServer Members

        /// <summary>
        /// DBNull input is sent as { "" }. Any other value must be an object array, and because the
        /// cast runs outside the try, a wrong type escapes as an InvalidCastException.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] vDataIN;
            if (pDataIN is System.DBNull)
            {
                vDataIN = new System.Object[1];
                vDataIN[0] = "";
            }
            else
                vDataIN = (object[])pDataIN;

            object[] vDataOUT;
            int retorno;
            try
            {
                // vDataIN is built once before the try, so the repeated call after a reconnect
                // sends exactly the same array.
                retorno = com.Generic(vDataIN, out vDataOUT);
                pDataOUT = vDataOUT;
                return retorno;
            }
            #region catch
            catch (FaultException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.Message);
            }
            catch (CommunicationException)
            {
                //Se vuelven a instanciar los proxies
                InicializaServer();
                retorno = com.Generic(vDataIN, out vDataOUT);
                pDataOUT = vDataOUT;
                return retorno;
            }
            catch (TimeoutException exTimeout)
            {
                throw new System.Runtime.InteropServices.COMException(exTimeout.GetType().FullName + Message);
            }
            catch (Exception ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
            #endregion

        }

        /// <summary>
        /// Returns the date reported by the service; after a reconnect the value comes from the
        /// repeated call.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            #region catch
            catch (FaultException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.Message);
            }
            catch (CommunicationException)
            {
                //Se vuelven a instanciar los proxies
                InicializaServer();
                return com.BuscarFechaServidor();
            }
            catch (TimeoutException exTimeout)
            {
                throw new System.Runtime.InteropServices.COMException(exTimeout.GetType().FullName + Message);
            }
            catch (Exception ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
            #endregion

        }

        /// <summary>
        /// A void call: completing without an exception, either directly or after one reconnect, is
        /// the only sign of success.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            #region catch
            catch (FaultException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.Message);
            }
            catch (CommunicationException)
            {
                //Se vuelven a instanciar los proxies
                InicializaServer();
                com.ActualizarSalidas(pStCodProg);
            }
            catch (TimeoutException exTimeout)
            {
                throw new System.Runtime.InteropServices.COMException(exTimeout.GetType().FullName + Message);
            }
            catch (Exception ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
            #endregion

        }

        /// <summary>
        /// Here the cast of pArrPrograma runs inside the try, so a value that is not an array is
        /// reported as a COMException starting with System.InvalidCastException, unlike Generic and
        /// AS_DataRequest.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            object[] DataOut;
            try
            {
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out DataOut);
                pDataOUT = DataOut;
            }
            catch (FaultException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.Message);
            }
            catch (CommunicationException)
            {
                //Se vuelven a instanciar los proxies
                InicializaServer();
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out DataOut);
                pDataOUT = DataOut;
            }
            catch (TimeoutException exTimeout)
            {
                throw new System.Runtime.InteropServices.COMException(exTimeout.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// pDataIN must be an object array; the cast is repeated for the call after a reconnect.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            #region catch
            catch (FaultException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.Message);
            }
            catch (CommunicationException)
            {
                //Se vuelven a instanciar los proxies
                InicializaServer();
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (TimeoutException exTimeout)
            {
                throw new System.Runtime.InteropServices.COMException(exTimeout.GetType().FullName + Message);
            }
            catch (Exception ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
            #endregion
        }

        /// <summary>
        /// The same cast and reconnect rules as GenerarRMT apply, with no result returned.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            #region catch
            catch (FaultException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.Message);
            }
            catch (CommunicationException)
            {
                //Se vuelven a instanciar los proxies
                InicializaServer();
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (TimeoutException exTimeout)
            {
                throw new System.Runtime.InteropServices.COMException(exTimeout.GetType().FullName + Message);
            }
            catch (Exception ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
            #endregion
        }

        /// <summary>
        /// The integer result and pStError come straight from the service and are not inspected
        /// here, so handling a nonzero result is up to the caller.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] DataOUT;
            int retorno;
            try
            {
                retorno = com.EjecutarSQL((object[])pDataIN, out DataOUT, out pStError);
                pDataOUT = DataOUT;
                return retorno;
            }
            #region catch
            catch (FaultException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.Message);
            }
            catch (CommunicationException)
            {
                //Se vuelven a instanciar los proxies
                InicializaServer();
                retorno = com.EjecutarSQL((object[])pDataIN, out DataOUT, out pStError);
                pDataOUT = DataOUT;
                return retorno;
            }
            catch (TimeoutException exTimeout)
            {
                throw new System.Runtime.InteropServices.COMException(exTimeout.GetType().FullName + Message);
            }
            catch (Exception ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
            #endregion

        }
        #endregion

        public void Set_Appserver(string server, string path)
        {
            // Stored before the channel is replaced, so InicializaServer can later rebuild a
            // channel to this same endpoint.
            g_server = server;
            g_path = path;
            // Each call builds a new wrapper and replaces com. The previous channel is released
            // first, the way Dispose does it, or aborted when its connection is already gone.
            try
            {
                Dispose();
            }
            catch (Exception)
            {
                ((IClientChannel)com).Abort();
            }
            // Every later call, and every reconnect made through InicializaServer, uses the
            // channel built here.
            com = new ServiceWrapper<IWorkflowService>(server, path).Channel;
        }

        /// <summary>
        /// Closes the channel gracefully unless it is faulted, because Close on a faulted WCF
        /// channel throws; Abort tears it down instead. com is not cleared, so it keeps pointing at
        /// the closed channel until Set_Appserver replaces it.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                    ((ICommunicationObject)com).Close();
            }
        }
    }
}
