// Does the COM caller's part: there is no COM here, so the class is created with new, which is what
// COM activation would hand the caller. Arguments: server (host:port), service path, user, company.
using System;
using WorkflowClient;

// The order a COM caller would follow: Set_Appserver first, then ProgramLogin, and only then the
// other calls.
WorkflowAppServer servidor = new WorkflowAppServer();
servidor.Set_Appserver(args[0], args[1]);
// The user travels in an object array. A nonzero code is the server's refusal, with its text in
// error, and it ends the run once the channel is disposed.
int codigo = servidor.ProgramLogin(new object[] { args[2] }, out object datosLogin, out string error);
if (codigo != 0)
{
    Console.WriteLine("ProgramLogin refused: " + codigo + " " + error);
    servidor.Dispose();
    return;
}
// The login data comes back as an array and is cast here only to join it for printing.
Console.WriteLine("ProgramLogin: " + codigo + " [" + string.Join(", ", (object[])datosLogin) + "]");
servidor.AsignaEmpresa(new object[] { args[3] });
Console.WriteLine("AsignaEmpresa: " + args[3]);

object owner = null;
object parametros = "";
// MaxErrors -1 and the ref OwnerData are passed along as the caller would pass them.
servidor.AS_ApplyUpdates("clientes", "cliente 1", -1, out int errores, ref owner);
Console.WriteLine("AS_ApplyUpdates: ErrorCount " + errores);
servidor.AS_Execute("clientes", "cliente 2", ref parametros, ref owner);
Console.WriteLine("AS_Execute: cliente 2");
Console.WriteLine("AS_GetProviderNames: " + servidor.AS_GetProviderNames());
Console.WriteLine("AS_GetParams: " + servidor.AS_GetParams("clientes", ref owner));
// The tests expect the client to send a single Params value as a one-element array. AS_GetRecords
// writes OwnerData back through ref, so owner is printed after the call.
parametros = "x";
// Count -1 is the value the tests use to read every record of the provider.
object registros = servidor.AS_GetRecords("clientes", -1, out int leidos, 0, "select", ref parametros, ref owner);
// The records arrive as one newline-joined string, folded onto a single line for the console.
Console.WriteLine("AS_GetRecords: " + leidos + " [" + registros.ToString().Replace("\n", "; ") + "] OwnerData " + owner);
Console.WriteLine("AS_DataRequest: " + servidor.AS_DataRequest("clientes", new object[] { "a", "b" }));
Console.WriteLine("AS_RowRequest: " + servidor.AS_RowRequest("clientes", "fila", 3, ref owner) + " OwnerData " + owner);

Console.WriteLine("Generic: " + servidor.Generic(new object[] { "g1" }, out object salida) + " [" + string.Join(", ", (object[])salida) + "]");
Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());
servidor.ActualizarSalidas("PROG1");
Console.WriteLine("ActualizarSalidas: PROG1");
servidor.BuscarPathProgramaArreglo(new object[] { "PROG1", "PROG2" }, "p=1", "A", args[2], out salida);
Console.WriteLine("BuscarPathProgramaArreglo: [" + string.Join(", ", (object[])salida) + "]");
Console.WriteLine("GenerarRMT: " + servidor.GenerarRMT(new object[] { 1, 2, 3 }));
codigo = servidor.EjecutarSQL(new object[] { "select 1", 5 }, out salida, out error);
Console.WriteLine("EjecutarSQL: " + codigo + " [" + string.Join(", ", (object[])salida) + "] " + error);
// Dispose closes the session's channel; the refusal branch above does the same before returning.
servidor.Dispose();
