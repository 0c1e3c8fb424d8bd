/*
 * COM-visible contract that KNmAusen implements. Its methods take plain object arguments so COM
 * variants can be passed in, and KNmAusen converts them to object[] before calling the service.
 */
using System;
using System.Runtime.InteropServices;


namespace KNmAusenBD
{
	[Guid("15396C83-8D24-4B6A-B500-E49B39A20DBE")]
	[ComVisible(true)]
	public interface IKNmAusen
	{
        void Set_Appserver(string pStDireccion, string pStServicio);
        /// <summary>
        /// KNmAusen's implementation returns 1, with the exception text in p_txtError, when the
        /// connection is lost or times out.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int EnviarCorreo(object pDataIn, out object pDataOut, out string pStError);

	}
}
