// Stand-in for the app server, which can't be had here. Arguments: the port, then the accepted
// users as user:password.
namespace AppServer
{
    using System;
    using System.Linq;
    using System.Threading;

    public static class Program
    {
        public static void Main(string[] args)
        {
            foreach (var par in args.Skip(1).Select(a => a.Split(':')))
            {
                Servicio.Usuarios[par[0]] = par[1];
            }
            Servicio.Abrir(args[0]);
            Console.WriteLine("Escuchando en net.tcp://localhost:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
