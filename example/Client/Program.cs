/*
 * Logs in with host, port, user and password arguments, appends the later arguments as records of
 * the provider named fifth, then prints the provider names, that provider's records and the server
 * date.
 */
namespace Client
{
    using AppServerBridge;
    using System;
    using System.Linq;

    /// <summary>
    /// Plays the COM client: host port user password provider record...
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            using (var proxy = new AppServerProxy())
            {
                proxy.Set_Appserver(args[0], args[1]);
                object datos;
                string error;
                // A nonzero result means the login was refused; error holds the reason and the
                // process exits with 1.
                if (proxy.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error) != 0)
                {
                    Console.WriteLine(error);
                    return 1;
                }
                int errores, leidos;
                // DBNull parameters make AS_GetRecords return every record of the provider.
                object owner = null, parametros = DBNull.Value;
                proxy.AS_ApplyUpdates(args[4], string.Join("\n", args.Skip(5)), 0, out errores, ref owner);
                Console.WriteLine("Proveedores:\n" + proxy.AS_GetProviderNames());
                Console.WriteLine("Registros de " + args[4] + ":\n" + proxy.AS_GetRecords(args[4], -1, out leidos, 0, null, ref parametros, ref owner));
                Console.WriteLine("Fecha del servidor: " + proxy.BuscarFechaServidor());
            }
            return 0;
        }
    }
}
