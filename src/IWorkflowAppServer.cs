/*
 * Declares the COM-visible contract, under a fixed interface GUID, that COM clients call to choose
 * a server, log in, run generic requests and SQL, read the server date and make related requests,
 * with data passed as untyped objects.
 */
using System.Runtime.InteropServices;

namespace WorkflowClient
{
    [ComVisible(true)]
    [Guid("143A19FF-FBB6-423C-9026-3892E43DA137")]
    public interface IWorkflowAppServer
    {
        void Set_Appserver(string server, string path);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

    }

}
