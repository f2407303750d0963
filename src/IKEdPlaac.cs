/*
 * Declares the COM-visible interface with the application's own operations, which KEdPlaac
 * implements by forwarding each call to a WCF service.
 */
using System;
using System.Runtime.InteropServices;
using System.Net.NetworkInformation;

namespace KEdPlaacBD
{
    [Guid("04EC13D7-2FB6-47C1-8F39-49DE6882DEA6")]
    [ComVisible(true)]
    public interface IKEdPlaac
    {
        /// <summary>
        /// Must be called before any other member, since the implementation builds its service
        /// channel here.
        /// </summary>
        void Set_Appserver(string host, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
       
    }
}
