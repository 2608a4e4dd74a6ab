/*
 * Exposes to COM clients a proxy that forwards each call to a session-based WCF service over one
 * client channel and turns WCF errors into COMException. A client first calls Set_Appserver to
 * build the channel from a host and port, then calls ProgramLogin, whose input is cached so the
 * session can be rebuilt later. On a CommunicationException, and for a few methods also on a
 * TimeoutException, InicializaServer rebuilds the channel and replays the login before the call is
 * repeated once; the other methods report the failure instead. Dispose closes the channel when the
 * client is done.
 */
namespace AppServerBridge
{
    using KactusDiscovery;
    using Midas;
    using System;
    using System.Runtime.InteropServices;
    using System.ServiceModel;

    /// <summary>
    /// AutoDual exposes the public members of this class to COM through both late-bound and
    /// early-bound calls.
    /// </summary>
    [ComVisible(true), Guid("44AD38CD-2F2A-45E5-A5C0-B97F6BD01EB5"), ClassInterface(ClassInterfaceType.AutoDual), ProgId("KSlPvremBD.KSlPvrem")]
    public class AppServerProxy : IAppServerProxy, IAppServer, IDisposable
    {
        /// <summary>
        /// Replaced on each Set_Appserver call, including the ones made by InicializaServer; the
        /// contract requires a session, so each new channel starts a new session, and
        /// InicializaServer repeats the login on it.
        /// </summary>
        private ServiceReference.IAppServerService com;

        /// <summary>
        /// Login input cached by ProgramLogin and replayed by InicializaServer; it is null until
        /// the first login.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Targets for the replayed login's outputs; only g_Txterror is read, as the text of the
        /// exception thrown when the replayed login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// Address cached by Set_Appserver so that InicializaServer can rebuild the channel without
        /// the caller.
        /// </summary>
        private string g_host;
        private string g_port;

        /// <summary>
        /// User-facing text appended after the exception type name for time-outs and some
        /// communication failures; outside the datasnap region it is joined with no separator.
        /// </summary>
        private string InactivityMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Leaves com null, so any call before Set_Appserver fails; the NullReferenceException
        /// reaches the client as a COMException whose text starts with
        /// "System.NullReferenceException".
        /// </summary>
        public AppServerProxy()
        {
        }

        /// <summary>
        /// Forwards the update; after a communication failure or time-out it rebuilds the session
        /// and sends the same delta once more. The retry runs outside the try, so a second failure
        /// reaches the client as the raw WCF exception rather than a COMException.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, so COM clients see a Null variant
                // instead of an Empty one.
                if (result == null)
                {
                    return DBNull.Value;
                }
                return result;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // ahead of the next one; a fault raised by the service is reported and never
                // retried.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return DBNull.Value;
                }
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return DBNull.Value;
                }
                return result;
            }
            catch (Exception ex)
            {
                // The type name and the message are joined with no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Turns the COM variant arguments into the array the contract expects, then forwards the
        /// request with the same one-time rebuild and retry as AS_ApplyUpdates.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is DBNull)
            {
                Params = "";
            }

            // A DBNull Params has become "" above, so it is sent as the one-element array {""};
            // any other non-array value, such as 5, is sent as {5}.
            object[] parameters;
            if (Params is object[])
            {
                parameters = (object[])Params;
            }
            else
            {
                parameters = new object[] { Params };
            }

            try
            {
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parameters, ref OwnerData);
                // Params is reset to an empty string, so whatever the service writes back into
                // parameters never reaches the caller.
                Params = "";
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parameters, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parameters, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Only a communication failure is retried here; a time-out is reported with
        /// InactivityMessage.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] parameters;
            // A DBNull Data is sent as {""}; any other value is cast before the try, so a
            // non-array raises an InvalidCastException that is not turned into a COMException.
            if (!(Data is DBNull))
            {
                parameters = (object[])Data;
            }
            else
            {
                parameters = new object[] { "" };
            }

            try
            {
                return com.AS_DataRequest(ProviderName, parameters);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, parameters);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Retries once after a communication failure; a time-out is reported with
        /// InactivityMessage.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// OwnerData is passed by reference in both the first call and the retry.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same recovery as AS_GetParams: one retry after a communication failure, and no retry
        /// after a time-out.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Never retries: a communication failure surfaces with its own message, and a time-out
        /// surfaces with InactivityMessage.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the channel from the cached address and replays the cached login on the new
        /// session; a login result of 1 is raised with the service's error text. If the replayed
        /// login hits a communication failure or time-out, ProgramLogin returns 0, so nothing is
        /// thrown here and the caller goes on to its retry. Without an earlier ProgramLogin, the
        /// cached input is null.
        /// </summary>
        private void InicializaServer() 
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        
        /// <summary>
        /// The address is stored before the channel is touched, so InicializaServer reconnects to
        /// the most recent host and port.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // The old channel is aborted, as it may be broken, before it is replaced; the cached
            // login values survive this.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            // The Faulted handler is attached again to each new channel, since the subscription
            // belongs to the channel object.
            com = new ServiceWrapper<ServiceReference.IAppServerService>(host, port).Channel;
            ((ICommunicationObject)com).Faulted += OnChannelFaulted;
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Caches p_data_in before the cast, so even an input that fails the cast is stored for
        /// InicializaServer. Communication failures and time-outs are not thrown: they return 0
        /// with p_data_out set to a boxed 0 and p_txtError holding the exception text, so the
        /// return value alone does not mark them. Other errors become a COMException carrying only
        /// the message.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                var parametros = (object[])p_data_in;
                object[] pDataOUT;
                var respuesta = com.ProgramLogin(parametros, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return respuesta;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// Performs no retry; communication failures and time-outs are both reported with
        /// InactivityMessage.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] parametros;
            // A DBNull input is sent as {""}; any other value is cast before the try, so a
            // non-array escapes as an InvalidCastException.
            if (pDataIN is DBNull)
            {
                parametros = new object[] { "" };
            }
            else
            {
                parametros = (object[])pDataIN;
            }

            try
            {
                object[] _out;
                var result = com.Generic(parametros, out _out);
                pDataOUT = _out;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #region datasnap

        /// <summary>
        /// Apart from EjecutarSQL, the methods in this region never retry; they separate the type
        /// name from the text with two spaces, for example "System.TimeoutException" followed by
        /// two spaces and InactivityMessage.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The cast of pArrPrograma sits inside the try, so a non-array argument reaches the client
        /// as a COMException prefixed with "System.InvalidCastException".
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                var pDatos = (object[])pArrPrograma;
                object[] _out;
                com.BuscarPathProgramaArreglo(pDatos, pStParams, pStTipUsua, pStCodUsua, out _out);
                pDataOUT = _out;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// As in BuscarPathProgramaArreglo, a failed cast is reported through the final handler.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                var pDatos = (object[])pDataIN;
                return com.GenerarRMT(pDatos);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns nothing, so the client learns of success only from the absence of a
        /// COMException.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                var pDatos = (object[])pDataIN;
                com.AsignaEmpresa(pDatos);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The only method in this region that rebuilds the session and retries, after either a
        /// communication failure or a time-out; pStError and pDataOUT then come from the retried
        /// call.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                var pDatos = (object[])pDataIN;
                object[] _out;
                var result = com.EjecutarSQL(pDatos, out _out, out pStError);
                pDataOUT = _out;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The input is cast again because the variable from the try block is out of scope
                // here; the retry runs outside any try, so a second failure escapes as the raw
                // exception.
                var pDatos = (object[])pDataIN;
                object[] _out;
                var result = com.EjecutarSQL(pDatos, out _out, out pStError);
                pDataOUT = _out;
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                var pDatos = (object[])pDataIN;
                object[] _out;
                var result = com.EjecutarSQL(pDatos, out _out, out pStError);
                pDataOUT = _out;
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// A faulted channel is aborted, because Close on a faulted WCF channel would throw;
        /// otherwise Close ends the session in an orderly way.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
        }
    }
}
