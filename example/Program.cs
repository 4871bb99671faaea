/*
 * Runs KNmRdeac once from the command line, as a COM client would. Set_Appserver takes host and
 * port from args[0] and args[1], and ProgramLogin takes the user and password. Only a zero login
 * result lets it go on: it lists the providers, prints each provider's records, then prints the
 * server date and the output of Generic. The one object is used as both IKNmRdeac and
 * Midas.IAppServer, so the provider calls go through the instance that logged in.
 */
using System;
using KNmRdeacBD;

namespace Example
{
    /// <summary>
    /// Does the COM client's part: mono Example.exe host port user password
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var objeto = new KNmRdeac();
            IKNmRdeac cliente = objeto;
            Midas.IAppServer proveedores = objeto;
            try
            {
                cliente.Set_Appserver(args[0], args[1]);
                object salida;
                string error;
                int login = cliente.ProgramLogin(new object[] { args[2], args[3] }, out salida, out error);
                Console.WriteLine("ProgramLogin: " + login + " " + error);
                if (login != 0)
                    return 1;

                string nombres = (string)proveedores.AS_GetProviderNames();
                Console.WriteLine("Proveedores: " + nombres);
                foreach (string nombre in nombres.Split(','))
                {
                    int registros;
                    object parametros = DBNull.Value;
                    object owner = null;
                    object filas = proveedores.AS_GetRecords(nombre, -1, out registros, 0, "", ref parametros, ref owner);
                    Console.WriteLine(nombre + " (" + registros + "):\n" + filas);
                }
                Console.WriteLine("Fecha del servidor: " + cliente.BuscarFechaServidor());
                int cuenta = cliente.Generic(new object[] { args[2], "Generic" }, out salida);
                Console.WriteLine("Generic: " + cuenta + " " + String.Join(",", (object[])salida));
                return 0;
            }
            finally
            {
                // Runs in finally, so the object is disposed on the early return 1 and on any
                // exception too.
                objeto.Dispose();
            }
        }
    }
}
