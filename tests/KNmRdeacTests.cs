/*
 * xUnit builds a new instance of the class for each test, so each test gets its own KNmRdeac and
 * its own host on a newly chosen loopback port, and Dispose aborts that host. Every test except
 * the first error check logs in first, because the server refuses each call before ProgramLogin.
 * CortarEnlace restarts the host on the same port, which drops the server's session. The link
 * tests then expect the component to rebuild its session by itself.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmRdeacBD;
using Xunit;

namespace KNmRdeacBD.Tests
{
    /// <summary>
    /// Each test runs KNmRdeac, as a COM client holds it, against the stand-in application server
    /// hosted in this process on a free loopback port.
    /// </summary>
    public class KNmRdeacTests : IDisposable
    {
        /// <summary>
        /// Kept so that CortarEnlace can reopen the host on the port that the component already
        /// points at.
        /// </summary>
        private readonly int port;
        /// <summary>
        /// Not readonly, because CortarEnlace replaces it with a new host.
        /// </summary>
        private ServiceHost host;
        private readonly KNmRdeac objeto = new KNmRdeac();
        private readonly IKNmRdeac cliente;
        private readonly Midas.IAppServer proveedores;

        public KNmRdeacTests()
        {
            // Port 0 lets the system pick a free port. The listener is stopped at once so that the
            // ServiceHost can bind that port.
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            port = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = AppServer.DataAccessService.Open(port);
            cliente = objeto;
            proveedores = objeto;
            cliente.Set_Appserver("127.0.0.1", port.ToString());
        }

        public void Dispose()
        {
            // Abort ends the host at once instead of waiting for the open session to close.
            host.Abort();
        }

        private int Login(string clave)
        {
            object salida;
            string error;
            // The user is fixed; an empty clave makes the server answer 1.
            return cliente.ProgramLogin(new object[] { "ana", clave }, out salida, out error);
        }

        private void CortarEnlace()
        {
            // The session with its login flag lives in the aborted host's service instance, so the
            // reopened host has no logged-in session for the component's old channel.
            host.Abort();
            host = AppServer.DataAccessService.Open(port);
        }

        private string Registros(string proveedor, string texto)
        {
            int registros;
            object parametros = DBNull.Value;
            object owner = null;
            // Count -1 reaches the server as int.MaxValue, so all matching rows come back. The
            // text keeps the rows that contain it, and "" keeps every row.
            return (string)proveedores.AS_GetRecords(proveedor, -1, out registros, 0, texto, ref parametros, ref owner);
        }

        [Fact]
        public void ProgramLogin_DevuelveCeroOUnoConElError()
        {
            object salida;
            string error;
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
            Assert.Equal(new object[] { "ana" }, salida);
            Assert.Equal(1, cliente.ProgramLogin(new object[] { "ana", "" }, out salida, out error));
            Assert.Equal("Usuario o clave incorrectos", error);
        }

        [Fact]
        public void Proveedores_SeLeen()
        {
            Login("clave");
            Assert.Equal("Empleados,Cargos", proveedores.AS_GetProviderNames());
            object owner = "";
            // Gives the row count, 2 for Cargos. A non-null owner comes back holding the provider
            // name.
            Assert.Equal(2, proveedores.AS_GetParams("Cargos", ref owner));
            Assert.Equal("Cargos", owner);

            int registros;
            object parametros = "x";
            // Rows 100 and 102 both contain "Ventas", and Take(1) keeps 100, so registros is 1.
            // The "x" in parametros is expected back as "".
            Assert.Equal("100;Ana Ruiz;Ventas", proveedores.AS_GetRecords("Empleados", 1, out registros, 0, "Ventas", ref parametros, ref owner));
            Assert.Equal(1, registros);
            Assert.Equal("", parametros);

            Assert.Equal("101;Luis Gomez;Compras", proveedores.AS_RowRequest("Empleados", "101", 0, ref owner));
            Assert.Equal("a,b", proveedores.AS_DataRequest("Cargos", new object[] { "a", "b" }));
            // DBNull.Value is expected to give "", as an empty array would.
            Assert.Equal("", proveedores.AS_DataRequest("Cargos", DBNull.Value));
        }

        [Fact]
        public void Proveedores_GuardanYEjecutan()
        {
            Login("clave");
            int errores;
            object owner = null;
            // The server returns null here, but the test expects DBNull.Value from the component.
            Assert.Equal(DBNull.Value, proveedores.AS_ApplyUpdates("Cargos", "G;Gerente", 0, out errores, ref owner));
            Assert.Equal(0, errores);
            object parametros = null;
            proveedores.AS_Execute("Cargos", "V;Vendedor", ref parametros, ref owner);
            Assert.Equal(1, parametros);
            // Each test starts from the two Cargos rows. G;Gerente is appended and V;Vendedor is
            // removed, with the removed count 1 returned through Params, which leaves C;Comprador
            // and G;Gerente.
            Assert.Equal("C;Comprador\nG;Gerente", Registros("Cargos", ""));
        }

        [Fact]
        public void EjecutarSQL_DevuelveLaSentenciaOElError()
        {
            Login("clave");
            object salida;
            string error;
            Assert.Equal(0, cliente.EjecutarSQL(new object[] { "UPDATE T SET A = :1", 5 }, out salida, out error));
            // The server echoes the statement with the count of the other elements: two elements
            // give 1.
            Assert.Equal(new object[] { "UPDATE T SET A = :1", 1 }, salida);
            Assert.Equal(1, cliente.EjecutarSQL(new object[] { "" }, out salida, out error));
            Assert.Equal("La sentencia SQL esta vacia", error);
        }

        [Fact]
        public void Generic_EnviaElArregloOUnVacio()
        {
            Login("clave");
            object salida;
            Assert.Equal(2, cliente.Generic(new object[] { "a", "b" }, out salida));
            // Generic returns the input reversed plus empresa, which is still "", and returns the
            // input length.
            Assert.Equal(new object[] { "b", "a", "" }, salida);
            Assert.Equal(1, cliente.Generic(DBNull.Value, out salida));
            // A return of 1 means DBNull.Value reaches the server as one element, which comes back
            // as "" beside empresa.
            Assert.Equal(new object[] { "", "" }, salida);
        }

        [Fact]
        public void FechaProgramasYEmpresa()
        {
            Login("clave");
            // The server runs in this process and uses DateTime.Now, so a one-minute margin covers
            // the call.
            Assert.InRange(cliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            cliente.ActualizarSalidas("P1");
            object salida;
            cliente.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "-x", "A", "u1", out salida);
            Assert.Equal(new object[] { "P1.exe -x", "P2.exe -x", "A", "u1" }, salida);
            // One ActualizarSalidas plus one input element gives 2.
            Assert.Equal(2, cliente.GenerarRMT(new object[] { "a" }));
            cliente.AsignaEmpresa(new object[] { "E1" });
            cliente.Generic(new object[] { "a" }, out salida);
            // After AsignaEmpresa, Generic appends E1 in place of "".
            Assert.Equal(new object[] { "a", "E1" }, salida);
        }

        [Fact]
        public void EnlaceCaido_SeReconectaYReintenta()
        {
            Login("clave");
            CortarEnlace();
            // "V" matches only V;Vendedor. Success here means the component opened a new session
            // and logged in again after the cut.
            Assert.Equal("V;Vendedor", Registros("Cargos", "V"));
            CortarEnlace();
            object salida;
            string error;
            Assert.Equal(0, cliente.EjecutarSQL(new object[] { "DELETE FROM T" }, out salida, out error));
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            Login("clave");
            objeto.Dispose();
            Assert.Throws<COMException>(() => cliente.BuscarFechaServidor());
        }

        [Fact]
        public void Errores_LleganComoCOMException()
        {
            // A component whose address was never set still fails as a COMException.
            Assert.Throws<COMException>(() => new KNmRdeac().BuscarFechaServidor());
            Login("clave");
            object owner = null;
            // The server's fault message arrives unchanged as the COMException message.
            Assert.Equal("Proveedor desconocido: Nadie", Assert.Throws<COMException>(() => proveedores.AS_GetParams("Nadie", ref owner)).Message);

            object salida;
            // A string where an array is expected fails inside a COMException whose message names
            // InvalidCastException. The next two calls are expected to throw InvalidCastException
            // unwrapped.
            Assert.Contains("System.InvalidCastException", Assert.Throws<COMException>(() => cliente.BuscarPathProgramaArreglo("x", "", "", "", out salida)).Message);
            Assert.Throws<InvalidCastException>(() => proveedores.AS_DataRequest("Cargos", "x"));
            Assert.Throws<InvalidCastException>(() => cliente.Generic("x", out salida));

            Login("");
            CortarEnlace();
            // The failed login from Login("") is repeated after the cut, and its error text
            // becomes the message of the exception thrown.
            Assert.Equal("Usuario o clave incorrectos", Assert.Throws<COMException>(() => Registros("Cargos", "")).Message);
        }
    }
}
