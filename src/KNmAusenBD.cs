/*
 * Bridges COM clients to a remote WCF service: each IAppServer and IKNmAusen call is forwarded to
 * the channel in com. Set_Appserver builds that channel and must run first, because the
 * constructor leaves com null. Inputs arriving as COM variants are turned into object[], with
 * DBNull becoming a one-element array holding an empty string where it is handled, and service
 * errors are rethrown as COMException. ProgramLogin remembers its input so that InicializaServer
 * can rebuild the channel from the stored address and log in again. Several methods do this after
 * a CommunicationException or TimeoutException and then repeat the call once.
 */
using System;
using Midas;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmAusenBD
{
	/// <summary>
	/// AutoDual exposes the public methods as a dual COM interface, and the ProgId is the name COM
	/// clients use to create the object.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true), Guid("1D8E3A24-E574-46C8-9723-54A6C38072ED"), ProgId("KNmAusenBD.KNmAusen")]
	public class KNmAusen: IKNmAusen, IAppServer, IDisposable
	{
        /// <summary>
        /// Service proxy; it is null until Set_Appserver runs and is replaced on every
        /// Set_Appserver or InicializaServer call.
        /// </summary>
        private ServiceReference.IAppServiceContract com;
        /// <summary>
        /// Last input given to ProgramLogin, kept so that InicializaServer can replay the login on
        /// a new channel.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// g_data_out and g_Txterror receive the output and error text of a replayed login; when
        /// the replay returns 1, g_Txterror becomes the COMException message.
        /// </summary>
        object g_data_out;

        string g_Txterror;
        /// <summary>
        /// Address and service name from the last Set_Appserver, reused by InicializaServer to
        /// rebuild the same endpoint.
        /// </summary>
        string g_direccion;
        string g_servicio;

        /// <summary>
        /// Fixed user text placed after the exception type name when a lost connection or timeout
        /// is reported, instead of the exception's own message.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        //**********************************************************************************************************************************************
        //**********************************************************************************************************************************************
        //							IAppServer
        //**********************************************************************************************************************************************
        //**********************************************************************************************************************************************
        //**********************************************************************************************************************************************
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object tRet;
            try
            {
                // A null result is returned as DBNull.Value, which COM interop hands to the caller
                // as a null variant rather than an empty one.
                tRet = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if(tRet==null)
                    return DBNull.Value;
                else
                    return tRet;
            }
            catch (FaultException e)
            {
                // FaultException derives from CommunicationException, so this clause has to come
                // first. Faults raised by the service are passed on with their own message and are
                // never retried.
                throw new COMException(e.Message);
            }
            catch (CommunicationException ex)
            {
                // The connection broke, so the channel is rebuilt, the login is replayed and the
                // call is repeated once. An exception from this second attempt leaves the method
                // without passing through the sibling catch clauses.
                InicializaServer();
                tRet = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (tRet == null)
                    return DBNull.Value;
                else
                    return tRet;
            }
            catch (TimeoutException t)
            {
                // TimeoutException is not a CommunicationException, so it needs its own clause; it
                // gets the same rebuild and single retry.
                InicializaServer();
                tRet = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (tRet == null)
                    return DBNull.Value;
                else
                    return tRet;
            }
            catch (Exception e)
            {
                // Anything else, including a NullReferenceException when Set_Appserver was never
                // called, is reported with the type name joined directly to the message, with no
                // separator.
                throw new COMException(e.GetType().FullName + e.Message );
            }
        }


        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options,
                           string CommandText, ref object Params, ref object OwnerData)
        {
            // The contract takes CommandText as a string, so null is sent as an empty string.
            if (CommandText == null)
                CommandText = "";
            // Params is normalized to object[] for the contract. An array is sent as is and
            // anything else is wrapped, so DBNull becomes {""} and a single value 5 becomes {5}.
            if (Params is DBNull)
                Params = "";
            object[] ps;
            if (Params is object[])
                ps = (Object[])Params;
            else
            {
                ps = new Object[1];
                ps[0] = Params;                
            }

            try
            {
                Object tRet;
                tRet = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ps, ref OwnerData);
                // Params is reset to an empty string after the call, so values the service returns
                // through ps are not handed back to the caller.
                Params = "";
                return tRet;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException ex)
            {
                // Same rebuild-and-retry as AS_ApplyUpdates, reusing ps as it stands.
                InicializaServer();
                Object tRet;
                tRet = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ps, ref OwnerData);
                Params = "";
                return tRet;
            }
            catch (TimeoutException t)
            {
                InicializaServer();
                Object tRet;
                tRet = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ps, ref OwnerData);
                Params = "";
                return tRet;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message );
            }

        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] ob;
            // Data must be DBNull or an object[]. The cast runs before the try, so any other value
            // throws InvalidCastException straight to the caller rather than a COMException.
            if (!(Data is DBNull))
                ob = (Object[])Data;
            else
            {
                ob = new Object[1];
                ob[0] = ""; 
            }
            try
            {
                return com.AS_DataRequest(ProviderName, ob);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException ex)
            {
                // Only lost connections are retried here; a timeout is reported with Message
                // instead.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, ob);
            }
            catch (TimeoutException t)
            {
                // The type name and Message are joined with no space between them.
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message );
            }            
        }

        public object AS_GetProviderNames()
        {
            try
            {
                // Follows the AS_DataRequest pattern: one retry after a lost connection, and a
                // COMException carrying Message on timeout.
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message );
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // Same error mapping as AS_GetProviderNames; OwnerData travels by reference
                // through the retry as well.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message );
            }

        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row is passed through unconverted, unlike the array inputs of the other calls.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message );
            }

        }

        public void AS_Execute(string ProviderName, String CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // Unlike the other IAppServer calls, no failure is retried here, and a lost
                // connection is reported with the exception's own message.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message );
            }
        }
        //**********************************************************************************************************************************************
        //**********************************************************************************************************************************************
        //							IAppServer
        //**********************************************************************************************************************************************
        //**********************************************************************************************************************************************
        //**********************************************************************************************************************************************

        public KNmAusen()
        {
        }

        /// <summary>
        /// Rebuilds the channel and replays the last login, so it relies on earlier Set_Appserver
        /// and ProgramLogin calls to fill g_direccion, g_servicio and g_data_in. A return of 1 from
        /// the replay becomes a COMException carrying the login error text; any other return counts
        /// as success. ProgramLogin stores the same input again, so g_data_in keeps its value.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_direccion, g_servicio);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) ==1) 
                throw new COMException(g_Txterror);
        }
        /// <summary>
        /// Saves the address before building the channel, so InicializaServer can rebuild the same
        /// endpoint later.
        /// </summary>
        public void Set_Appserver(string pStDireccion, string pStServicio)
        {
            g_direccion = pStDireccion;
            g_servicio = pStServicio;
            // ServiceWrapper creates a NetTcpBinding channel with SecurityMode.None to direccion +
            // "/" + servicio, and the previous proxy in com is replaced.
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IAppServiceContract>(pStDireccion, pStServicio).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
            
        }



        //Método dispose
        public void Dispose()
        {
            // There is nothing to release when Set_Appserver was never called.
            if (com != null)
            {
                // Close throws on a faulted WCF channel, so a faulted channel is aborted instead.
                // The cast holds because the proxy comes from ChannelFactory.CreateChannel, which
                // implements IClientChannel.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }

        }

        /// <summary>
        /// Returns the service's status code; 1 is the failure value that InicializaServer tests
        /// for.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The raw input is stored before the cast, so a later replay uses it even if this
                // call fails.
                g_data_in = p_data_in;
                Object[] dataIn = (Object[])p_data_in;
                object[] dataOut;
                int Ret = com.ProgramLogin(dataIn, out dataOut, out p_txtError);
                p_data_out = dataOut;
                return Ret;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // A lost connection or timeout is not thrown. It is returned as status 1, with the
                // exception message in p_txtError and 0 in p_data_out, which lets InicializaServer
                // turn it into a COMException.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (Exception e)
            {
                // Other errors, including a p_data_in that is not an object[], are thrown with the
                // message alone.
                throw new COMException(e.Message );
            }
        }

        public int Generic(object pDataIN,
                       out object pDataOUT)
        {

            Object[] dataIn;
            // DBNull input becomes the one-element array {""}. Any other value must be an
            // object[], and this cast runs outside the try.
            if (pDataIN is DBNull)
            {
                dataIn = new Object[1];
                dataIn[0] = "";
            }
            else
                dataIn = (Object[])pDataIN;

            try
            {
                Object[] dataOut;
                int Ret = com.Generic(dataIn, out dataOut);
                pDataOUT = dataOut;
                return Ret;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Generic is never retried; lost connections and timeouts report Message after the
                // exception type name.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message );
            }
        }

        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                // Returns the server's DateTime as the service sends it. From here on, error texts
                // put two spaces between the type name and the message.
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message );
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // Same error mapping as BuscarFechaServidor, with no return value and no retry.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message );
            }
        }


        public void BuscarPathProgramaArreglo(object pArrPrograma,
                                      string pStParams,
                                      string pStTipUsua,
                                      string pStCodUsua,
                                      out object pDataOUT)
        {
            try
            {
                // The cast sits inside the try, so a non-array pArrPrograma comes back as a
                // COMException naming InvalidCastException. DBNull is not converted here.
                Object[] arrPrograma = (Object[])pArrPrograma;
                Object[] dataOut;
                com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out dataOut);
                // pDataOUT is set only on success, because every failure path throws.
                pDataOUT = dataOut;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message );
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Passes the service's int result straight through. There is no DBNull handling,
                // so the input must be an object[].
                Object[] dataIN = (Object[])pDataIN;
                return com.GenerarRMT(dataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message );
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                Object[] dataIN = (Object[])pDataIN;
                // Uses the same error mapping as GenerarRMT; nothing is returned.
                com.AsignaEmpresa(dataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message );
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                // Unlike the other IKNmAusen calls except ProgramLogin's status handling, lost
                // connections and timeouts are retried once after InicializaServer.
                Object[] dataIN = (Object[])pDataIN;
                Object[] dataOut;
                int Ret = com.EjecutarSQL(dataIN, out dataOut, out pStError);
                pDataOUT = dataOut;
                return Ret;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                // The cast is repeated because the try block's locals are out of scope in the
                // catch clause.
                Object[] dataIN = (Object[])pDataIN;
                Object[] dataOut;
                int Ret = com.EjecutarSQL(dataIN, out dataOut, out pStError);
                pDataOUT = dataOut;
                return Ret;
            }
            catch (TimeoutException ex)
            {
                // The timeout retry mirrors the connection retry; a second failure escapes without
                // the COMException wrapping.
                InicializaServer();
                Object[] dataIN = (Object[])pDataIN;
                Object[] dataOut;
                int Ret = com.EjecutarSQL(dataIN, out dataOut, out pStError);
                pDataOUT = dataOut;
                return Ret;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message );
            }
        }

        public int EnviarCorreo(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                // Same shape as EjecutarSQL but with no retry: lost connections and timeouts
                // become a COMException carrying Message.
                Object[] dataIN = (Object[])pDataIn;
                Object[] dataOut;
                int Ret = com.EnviarCorreo(dataIN, out dataOut, out pStError);
                pDataOut = dataOut;
                return Ret;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message );
            }
        }


	}
}
