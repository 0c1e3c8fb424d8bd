// Stand-in for the Kactus application server: one instance per session, every
// answer made from the call's own arguments; no database behind it.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using KNmAusenBD.ServiceReference;

namespace KNmAusenWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppService : IAppServiceContract
    {
        bool logueado;
        object empresa;
        List<string> proveedores = new List<string>();

        void Validar()
        {
            if (!logueado)
                throw new FaultException("La sesión no ha hecho ProgramLogin");
        }

        void Usar(string ProviderName)
        {
            Validar();
            if (!proveedores.Contains(ProviderName))
                proveedores.Add(ProviderName);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Usar(ProviderName);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Usar(ProviderName);
            RecsOut = Params.Length;
            return new object[] { ProviderName, CommandText, Params };
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Usar(ProviderName);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Validar();
            return string.Join(",", proveedores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Usar(ProviderName);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Usar(ProviderName);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Usar(ProviderName);
            if (string.IsNullOrEmpty(CommandText))
                throw new FaultException("Comando vacío en " + ProviderName);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            int ret = Responder(pDataIN, out pDataOUT, out pStError, "Usuario requerido");
            if (ret == 0)
                logueado = true;
            return ret;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Validar();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Validar();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Validar();
            Console.WriteLine("Empresa " + empresa + ": salidas de " + pStCodProg + " actualizadas");
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Validar();
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
                pDataOUT[i] = pArrPrograma[i] + " " + pStCodUsua + " " + pStParams;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Validar();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Validar();
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Validar();
            return Responder(pDataIN, out pDataOUT, out pStError, "Sentencia SQL vacía");
        }

        public int EnviarCorreo(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Validar();
            return Responder(pDataIn, out pDataOut, out pStError, "Destinatario vacío");
        }

        // Echoes pDataIN, or answers 1 with error when its first item is empty
        int Responder(object[] pDataIN, out object[] pDataOUT, out string pStError, string error)
        {
            pDataOUT = null;
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = error;
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
