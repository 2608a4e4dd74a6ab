/*
 * Declares the login, generic-call and server-side operations that COM clients reach through
 * AppServerProxy; Set_Appserver must come first, because it creates the channel the others use.
 */
namespace AppServerBridge
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// COM clients bind to this fixed Guid.
    /// </summary>
    [ComVisible(true)]
    [Guid("CA1A354A-D501-48E1-92D0-DC66B5E65492")]
    public interface IAppServerProxy
    {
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
