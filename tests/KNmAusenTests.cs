using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmAusenBD;
using Xunit;

namespace KNmAusenBD.Tests
{
    // Every test drives KNmAusen as the Delphi client does, against the stand-in server hosted here.
    public class KNmAusenTests : IDisposable
    {
        /// <summary>
        /// Kept so that Reiniciar and a second Set_Appserver reach the restarted host at the same
        /// URL.
        /// </summary>
        string address;
        ServiceHost host;
        KNmAusen server = new KNmAusen();

        public KNmAusenTests()
        {
            // Port 0 makes the OS choose a free port; the listener is stopped so the host can bind
            // that port next.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            address = "net.tcp://localhost:" + ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = KNmAusenWCF.Program.Iniciar(address);
            server.Set_Appserver(address, "KNmAusenWCF");
        }

        public void Dispose()
        {
            host.Abort();
        }

        int Login(string user, out object dataOut, out string error)
        {
            return server.ProgramLogin(new object[] { user, "clave" }, out dataOut, out error);
        }

        void Login()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("admin", out dataOut, out error));
        }

        void Reiniciar()
        {
            host.Close();
            host = KNmAusenWCF.Program.Iniciar(address);
        }

        [Fact]
        public void ProgramLogin_devuelve_los_datos_o_el_error_del_servidor()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("admin", out dataOut, out error));
            Assert.Equal(new object[] { "admin", "clave" }, (object[])dataOut);
            Assert.Equal("", error);
            Assert.Equal(1, Login("", out dataOut, out error));
            Assert.Equal("Usuario requerido", error);
        }

        [Fact]
        public void IAppServer_llega_al_servidor()
        {
            Login();
            object parametros = DBNull.Value, ownerData = "dueño";
            int recs, errores;
            object[] registros = (object[])server.AS_GetRecords("Empleados", -1, out recs, 0, null, ref parametros, ref ownerData);
            Assert.Equal(new object[] { "Empleados", "", new object[] { "" } }, registros);
            Assert.Equal(1, recs);
            Assert.Equal("", parametros);
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("Cargos", "delta", 0, out errores, ref ownerData));
            Assert.Equal(0, errores);
            Assert.Equal(new object[] { "" }, server.AS_DataRequest("Empleados", DBNull.Value));
            Assert.Equal("dueño", server.AS_GetParams("Empleados", ref ownerData));
            Assert.Equal("fila", server.AS_RowRequest("Empleados", "fila", 0, ref ownerData));
            server.AS_Execute("Nomina", "exec liquidar", ref parametros, ref ownerData);
            // Names are listed in order of first use, so the repeated Empleados calls add nothing.
            Assert.Equal("Empleados,Cargos,Nomina", server.AS_GetProviderNames());
        }

        [Fact]
        public void Generic_envia_DBNull_como_texto_vacio()
        {
            Login();
            object dataOut;
            Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_devuelve_la_fecha_del_servidor()
        {
            Login();
            // A one-minute window allows for the gap between reading the server clock and the
            // local one.
            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void AsignaEmpresa_y_ActualizarSalidas_llegan_al_servidor()
        {
            Login();
            TextWriter consola = Console.Out;
            StringWriter salida = new StringWriter();
            Console.SetOut(salida);
            try
            {
                server.AsignaEmpresa(new object[] { "01" });
                server.ActualizarSalidas("NOM01");
            }
            finally
            {
                Console.SetOut(consola);
            }
            Assert.Contains("Empresa 01: salidas de NOM01 actualizadas", salida.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_devuelve_un_path_por_programa()
        {
            Login();
            object dataOut;
            server.BuscarPathProgramaArreglo(new object[] { "NOM01", "NOM02" }, "-e 01", "A", "admin", out dataOut);
            // Each path is the program, the user code and the parameters joined by spaces.
            Assert.Equal(new object[] { "NOM01 admin -e 01", "NOM02 admin -e 01" }, (object[])dataOut);
        }

        [Fact]
        public void GenerarRMT_devuelve_la_respuesta_del_servidor()
        {
            Login();
            Assert.Equal(2, server.GenerarRMT(new object[] { "01", "2026" }));
        }

        [Fact]
        public void EjecutarSQL_y_EnviarCorreo_devuelven_datos_y_error()
        {
            Login();
            object dataOut;
            string error;
            Assert.Equal(0, server.EjecutarSQL(new object[] { "delete from tmp" }, out dataOut, out error));
            Assert.Equal(new object[] { "delete from tmp" }, (object[])dataOut);
            Assert.Equal(1, server.EnviarCorreo(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Destinatario vacío", error);
        }

        [Fact]
        public void Tras_reiniciar_el_servidor_reconecta_y_vuelve_a_loguearse()
        {
            Login();
            // After each restart the next call is expected to succeed, so KNmAusen must reconnect
            // and redo the earlier login on its own.
            Reiniciar();
            object parametros = "p", ownerData = "";
            int recs;
            Assert.Equal("Empleados", ((object[])server.AS_GetRecords("Empleados", -1, out recs, 0, "select", ref parametros, ref ownerData))[0]);
            Reiniciar();
            object dataOut;
            string error;
            Assert.Equal(0, server.EjecutarSQL(new object[] { "delete from tmp" }, out dataOut, out error));
        }

        [Fact]
        public void Si_el_nuevo_login_falla_devuelve_el_error_del_servidor()
        {
            object dataOut;
            string error;
            Login("", out dataOut, out error);
            Reiniciar();
            object parametros = "p", ownerData = "";
            int recs;
            // The remembered login had an empty user, so the automatic login after the restart
            // fails, and its message is raised instead of records being returned.
            COMException e = Assert.Throws<COMException>(() => server.AS_GetRecords("Empleados", -1, out recs, 0, "select", ref parametros, ref ownerData));
            Assert.Equal("Usuario requerido", e.Message);
        }

        [Fact]
        public void Los_errores_del_servidor_llegan_como_COMException()
        {
            Login();
            object parametros = "", ownerData = "";
            Assert.Equal("Comando vacío en Nomina", Assert.Throws<COMException>(() => server.AS_Execute("Nomina", "", ref parametros, ref ownerData)).Message);
            Reiniciar();
            object dataOut;
            // After the fault and the restart, this call is expected to fail with a message
            // containing this text; Set_Appserver then gives a working connection again.
            Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => server.Generic(new object[] { "a" }, out dataOut)).Message);
            server.Set_Appserver(address, "KNmAusenWCF");
            Login();
            Reiniciar();
            string error;
            // Here a login after the restart returns 1 with an error text instead of throwing.
            Assert.Equal(1, Login("admin", out dataOut, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void Dispose_cierra_la_conexion()
        {
            Login();
            server.Dispose();
            Assert.Throws<COMException>(() => server.BuscarFechaServidor());
        }
    }
}
