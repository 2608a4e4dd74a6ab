/*
 * Exercises AppServerProxy as a COM client would, against a Servicio host on a loopback port
 * chosen per test instance; Dispose closes that host. Most tests log in through Entrar first,
 * since Servicio refuses other calls on a session without a user. Users and records sit in
 * Servicio's static dictionaries, so data outlives a host restart, and each test writes under its
 * own provider name.
 */
namespace AppServerBridge.Tests
{
    using AppServer;
    using System;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using Xunit;

    /// <summary>
    /// Drives AppServerProxy as a COM client does, against the stand-in server hosted on a free port.
    /// </summary>
    public class AppServerProxyTests : IDisposable
    {
        private readonly string puerto;
        private ServiceHost host;
        private readonly AppServerProxy proxy = new AppServerProxy();

        public AppServerProxyTests()
        {
            Servicio.Usuarios["ana"] = "secret";
            // Port 0 asks the system for an unused port; the listener only reveals its number and
            // is stopped so Abrir can bind it.
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            host = Servicio.Abrir(puerto);
        }

        public void Dispose()
        {
            host.Close();
        }

        /// <summary>
        /// Sets the server before each login, so repeated calls are allowed; gives ProgramLogin's
        /// code, 0 on success and 1 for a wrong password.
        /// </summary>
        private int Entrar(string clave, out object datos, out string error)
        {
            proxy.Set_Appserver("localhost", puerto);
            return proxy.ProgramLogin(new object[] { "ana", clave }, out datos, out error);
        }

        private void Entrar()
        {
            object datos;
            string error;
            Assert.Equal(0, Entrar("secret", out datos, out error));
        }

        private void Escribir(string proveedor, string registros)
        {
            int errores;
            object owner = null;
            // The test expects DBNull.Value back, although Servicio's AS_ApplyUpdates returns
            // null.
            Assert.Equal(DBNull.Value, proxy.AS_ApplyUpdates(proveedor, registros, 0, out errores, ref owner));
        }

        /// <summary>
        /// Count -1 asks for every matching record; Servicio keeps those containing both parametros
        /// and commandText.
        /// </summary>
        private object Leer(string proveedor, string commandText, ref object parametros)
        {
            int leidos;
            object owner = null;
            return proxy.AS_GetRecords(proveedor, -1, out leidos, 0, commandText, ref parametros, ref owner);
        }

        [Fact]
        public void ProgramLoginGivesUserOrReason()
        {
            object datos;
            string error;
            Assert.Equal(0, Entrar("secret", out datos, out error));
            Assert.Equal(new object[] { "ana" }, datos);
            Assert.Equal(1, Entrar("mala", out datos, out error));
            Assert.Equal("Usuario o clave no validos", error);
            // Each Set_Appserver lets go of the channel it replaces.
            Assert.Single(IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections(), c => c.State == TcpState.Established && c.RemoteEndPoint.Port.ToString() == puerto);
        }

        [Fact]
        public void ProviderCallsReadAndChangeWhatApplyUpdatesWrote()
        {
            Entrar();
            Escribir("LECTURA", "Ana Ruiz\nLuis Gomez\nAna Soto");
            object owner = null, parametros = "Ana";
            // Only two records contain Ana, and every record contains an empty CommandText, so
            // both Ana records return in write order.
            Assert.Equal("Ana Ruiz\nAna Soto", Leer("LECTURA", "", ref parametros));
            Assert.Contains("LECTURA", ((string)proxy.AS_GetProviderNames()).Split('\n'));
            Assert.Equal("Luis Gomez", proxy.AS_RowRequest("LECTURA", 1, 0, ref owner));
            Assert.Equal(3, proxy.AS_GetParams("LECTURA", ref owner));
            // RemoveAll deletes the two Ana records and its count returns in parametros, leaving
            // one.
            proxy.AS_Execute("LECTURA", "Ana", ref parametros, ref owner);
            Assert.Equal(2, parametros);
            Assert.Equal(1, proxy.AS_GetParams("LECTURA", ref owner));
        }

        [Fact]
        public void GetRecordsWrapsParamsSendsEmptyForDBNullAndNullAndResetsParams()
        {
            Entrar();
            Escribir("VACIOS", "Ana Ruiz\nLuis Gomez");
            object parametros = "Ana";
            // A null CommandText is expected to match every record, and parametros to come back
            // emptied.
            Assert.Equal("Ana Ruiz", Leer("VACIOS", null, ref parametros));
            Assert.Equal("", parametros);
            parametros = DBNull.Value;
            // DBNull parameters filter nothing, so both records return.
            Assert.Equal("Ana Ruiz\nLuis Gomez", Leer("VACIOS", "", ref parametros));
        }

        [Fact]
        public void DataRequestAndGenericSendDBNullAsOneEmptyString()
        {
            Entrar();
            Assert.Equal("P:2:a|b", proxy.AS_DataRequest("P", new object[] { "a", "b" }));
            // Servicio reports the array length, so P:1: shows DBNull.Value arrived as a
            // one-element array.
            Assert.Equal("P:1:", proxy.AS_DataRequest("P", DBNull.Value));
            object salida;
            Assert.Equal(1, proxy.Generic(DBNull.Value, out salida));
            // User, empty company and empty salida, then the one empty string DBNull became.
            Assert.Equal(new object[] { "ana", "", "", "" }, salida);
        }

        [Fact]
        public void ServerServicesAnswerFromTheSession()
        {
            Entrar();
            Assert.True(Math.Abs((proxy.BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
            proxy.AsignaEmpresa(new object[] { "E1" });
            proxy.ActualizarSalidas("P01");
            object salida;
            Assert.Equal(1, proxy.Generic(new object[] { "x" }, out salida));
            // AsignaEmpresa and ActualizarSalidas set only this session's fields, which Generic
            // puts before the input.
            Assert.Equal(new object[] { "ana", "E1", "P01", "x" }, salida);
            proxy.BuscarPathProgramaArreglo(new object[] { "P01", "P02" }, "-v", "A", "ana", out salida);
            Assert.Equal(new object[] { "E1/A/ana/P01 -v", "E1/A/ana/P02 -v" }, salida);
            Assert.Equal(2, proxy.GenerarRMT(new object[] { 1, 2 }));
            string error;
            Assert.Equal(0, proxy.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Assert.Equal(new object[] { "ana@E1: SELECT 1" }, salida);
        }

        [Fact]
        public void LostSessionIsRebuiltWithTheLoginExceptForExecute()
        {
            Entrar();
            Escribir("PERDIDA", "Ana Ruiz");
            Reiniciar();
            object parametros = "";
            // The read still succeeds, so the proxy is expected to log in again with its stored
            // credentials and retry.
            Assert.Equal("Ana Ruiz", Leer("PERDIDA", "", ref parametros));
            Reiniciar();
            object salida;
            string error;
            Assert.Equal(0, proxy.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Reiniciar();
            object owner = null;
            // After a restart AS_Execute is instead expected to fail as a COMException.
            Assert.Throws<COMException>(() => proxy.AS_Execute("PERDIDA", "Ana", ref parametros, ref owner));
        }

        /// <summary>
        /// Reopening the host on the same port drops every session, so the proxy's login is lost
        /// while the static records stay.
        /// </summary>
        private void Reiniciar()
        {
            host.Close();
            host = Servicio.Abrir(puerto);
        }

        [Fact]
        public void FailuresReachComAsComException()
        {
            proxy.Set_Appserver("localhost", puerto);
            // Without a login, Servicio's fault message reaches the caller inside a COMException.
            Assert.Equal("La sesion no ha ingresado", Assert.Throws<COMException>(() => proxy.AS_GetProviderNames()).Message);
            Assert.Throws<COMException>(() => new AppServerProxy().BuscarFechaServidor());
        }

        [Fact]
        public void CallAfterDisposeFails()
        {
            Entrar();
            proxy.Dispose();
            object salida;
            // After Dispose the proxy is expected to fail any call with COMException.
            Assert.Throws<COMException>(() => proxy.Generic(DBNull.Value, out salida));
        }
    }
}
