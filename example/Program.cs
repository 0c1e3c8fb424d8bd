// What the Delphi client does: creates KNmAusen, connects, logs in and calls the server.
using System;
using KNmAusenBD;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "net.tcp://localhost:8090";
            string user = args.Length > 1 ? args[1] : "admin";
            KNmAusen server = new KNmAusen();
            server.Set_Appserver(address, "KNmAusenWCF");
            object dataOut;
            string error;
            // Returns 0 on success; otherwise error carries the server's message and the remaining
            // calls are skipped.
            int ret = server.ProgramLogin(new object[] { user, "clave" }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + ret + " " + error);
            if (ret == 0)
            {
                server.AsignaEmpresa(new object[] { "01" });
                Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
                Console.WriteLine("Generic: " + server.Generic(new object[] { "a", "b" }, out dataOut) + " " + string.Join(",", (object[])dataOut));
                // The tests show DBNull.Value sent to the server as an empty string, and
                // parametros coming back as "".
                object parametros = DBNull.Value, ownerData = "";
                int recs;
                object[] registros = (object[])server.AS_GetRecords("Empleados", -1, out recs, 0, "select * from empleados", ref parametros, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + recs + " " + registros[0] + " " + registros[1]);
                ret = server.EjecutarSQL(new object[] { "update empleados set activo = 1" }, out dataOut, out error);
                Console.WriteLine("EjecutarSQL: " + ret + " " + string.Join(",", (object[])dataOut));
            }
            // After Dispose the connection is closed, and any further call throws COMException.
            server.Dispose();
        }
    }
}
