// Stand-in for the app server, which can't be had here: a plain host of the
// ServiceReference.IAppServerService contract over net.tcp, one instance a session. Not the real
// server; every answer comes from the call's inputs and what earlier calls stored.
namespace AppServer
{
    using AppServerBridge.ServiceReference;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servicio : IAppServerService
    {
        /// <summary>
        /// Accepted users and their passwords.
        /// </summary>
        public static readonly Dictionary<string, string> Usuarios = new Dictionary<string, string>();

        /// <summary>
        /// Records by provider name, shared by all sessions.
        /// </summary>
        private static readonly Dictionary<string, List<string>> Registros = new Dictionary<string, List<string>>();

        private string usuario;
        private string empresa = "";
        private string salida = "";

        /// <summary>
        /// Hosts the service at net.tcp://localhost:puerto/.
        /// </summary>
        public static ServiceHost Abrir(string puerto)
        {
            var host = new ServiceHost(typeof(Servicio));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/");
            host.Open();
            return host;
        }

        /// <summary>
        /// Every call but ProgramLogin needs a logged-in session.
        /// </summary>
        private void Sesion()
        {
            if (usuario == null)
            {
                throw new FaultException("La sesion no ha ingresado");
            }
        }

        /// <summary>
        /// Runs accion on the provider's records, under the store's lock.
        /// </summary>
        private T Proveedor<T>(string nombre, Func<List<string>, T> accion)
        {
            Sesion();
            lock (Registros)
            {
                List<string> lista;
                if (!Registros.TryGetValue(nombre, out lista))
                {
                    Registros[nombre] = lista = new List<string>();
                }
                return accion(lista);
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Proveedor(ProviderName, l => { l.AddRange(((string)Delta).Split('\n')); return 0; });
            ErrorCount = 0;
            return null;
        }

        /// <summary>
        /// The records that contain both Params[0] and CommandText, at most Count (-1: all).
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            var filtro = Params[0].ToString();
            var registros = Proveedor(ProviderName, l => l.Where(r => r.Contains(filtro) && r.Contains(CommandText)).Take(Count < 0 ? int.MaxValue : Count).ToList());
            RecsOut = registros.Count;
            return string.Join("\n", registros);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Sesion();
            return ProviderName + ":" + Data.Length + ":" + string.Join("|", Data);
        }

        public object AS_GetProviderNames()
        {
            Sesion();
            lock (Registros)
            {
                return string.Join("\n", Registros.Keys);
            }
        }

        /// <summary>
        /// The provider's record count.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Proveedor(ProviderName, l => l.Count);
        }

        /// <summary>
        /// The provider's record at position Row.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Proveedor(ProviderName, l => l[Convert.ToInt32(Row)]);
        }

        /// <summary>
        /// Deletes the provider's records that contain CommandText and gives their count in Params.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = Proveedor(ProviderName, l => l.RemoveAll(r => r.Contains(CommandText)));
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string clave;
            if (Usuarios.TryGetValue((string)pDataIN[0], out clave) && clave == (string)pDataIN[1])
            {
                usuario = (string)pDataIN[0];
                pDataOUT = new object[] { usuario };
                pStError = "";
                return 0;
            }
            pDataOUT = new object[0];
            pStError = "Usuario o clave no validos";
            return 1;
        }

        /// <summary>
        /// Gives the session's user, company and last salida, followed by the input.
        /// </summary>
        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = new object[] { usuario, empresa, salida }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Sesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Sesion();
            salida = pStCodProg;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = pArrPrograma.Select(p => (object)(empresa + "/" + pStTipUsua + "/" + pStCodUsua + "/" + p + " " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Sesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Sesion();
            empresa = pDataIN[0].ToString();
        }

        /// <summary>
        /// Runs no SQL: gives back the statement with the session's user and company.
        /// </summary>
        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Sesion();
            pDataOUT = new object[] { usuario + "@" + empresa + ": " + pDataIN[0] };
            pStError = "";
            return 0;
        }
    }
}
