// Stand-in for the application server, a whole server that can't be had here. It answers the
// IDataAccessService contract from what each call sends and from a few providers that it holds in
// memory for each session, so that KNmRdeac can run its jobs on this machine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmRdeacBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class DataAccessService : IDataAccessService
    {
        private readonly Dictionary<string, List<string>> proveedores = new Dictionary<string, List<string>>
        {
            { "Empleados", new List<string> { "100;Ana Ruiz;Ventas", "101;Luis Gomez;Compras", "102;Eva Diaz;Ventas" } },
            { "Cargos", new List<string> { "V;Vendedor", "C;Comprador" } }
        };
        private readonly List<string> salidas = new List<string>();
        private bool ingresado;
        private object empresa = "";

        public static ServiceHost Open(int port)
        {
            var host = new ServiceHost(typeof(DataAccessService));
            host.AddServiceEndpoint(typeof(IDataAccessService), new NetTcpBinding(SecurityMode.None),
                "net.tcp://127.0.0.1:" + port + "/IDataAccessService");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8523;
            ServiceHost host = Open(port);
            Console.WriteLine("Servidor de aplicaciones en el puerto " + port + "; Enter para terminar");
            Console.ReadLine();
            host.Close();
        }

        private List<string> Proveedor(string ProviderName)
        {
            Ingresado();
            List<string> filas;
            if (!proveedores.TryGetValue(ProviderName, out filas))
                throw (new FaultException("Proveedor desconocido: " + ProviderName));
            return filas;
        }

        private void Ingresado()
        {
            if (!ingresado)
                throw (new FaultException("No ha ingresado: llame primero a ProgramLogin"));
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = "";
            if (String.IsNullOrEmpty(Convert.ToString(pDataIN[0])) || String.IsNullOrEmpty(Convert.ToString(pDataIN[1])))
            {
                pStError = "Usuario o clave incorrectos";
                return 1;
            }
            ingresado = true;
            pDataOUT = new object[] { pDataIN[0] };
            return 0;
        }

        public object AS_GetProviderNames()
        {
            Ingresado();
            return String.Join(",", proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            int cuenta = Proveedor(ProviderName).Count;
            if (OwnerData != null)
                OwnerData = ProviderName;
            return cuenta;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            List<string> filas = Proveedor(ProviderName).Where(f => f.Contains(CommandText)).Take(Count == -1 ? int.MaxValue : Count).ToList();
            RecsOut = filas.Count;
            if (OwnerData != null)
                OwnerData = ProviderName;
            return String.Join("\n", filas);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            string fila = Proveedor(ProviderName).FirstOrDefault(f => f.StartsWith(Convert.ToString(Row)));
            if (OwnerData != null)
                OwnerData = ProviderName;
            return fila;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Proveedor(ProviderName);
            return String.Join(",", Data);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Proveedor(ProviderName).AddRange(Convert.ToString(Delta).Split('\n'));
            ErrorCount = 0;
            if (OwnerData != null)
                OwnerData = ProviderName;
            return null;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = Proveedor(ProviderName).RemoveAll(f => f == CommandText);
            if (OwnerData != null)
                OwnerData = ProviderName;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Ingresado();
            pDataOUT = pDataIN.Reverse().Concat(new[] { empresa }).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Ingresado();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Ingresado();
            salidas.Add(pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Ingresado();
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe " + pStParams)).Concat(new[] { pStTipUsua, pStCodUsua }).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Ingresado();
            return salidas.Count + pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Ingresado();
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Ingresado();
            pDataOUT = null;
            pStError = "";
            if (String.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pStError = "La sentencia SQL esta vacia";
                return 1;
            }
            pDataOUT = new object[] { pDataIN[0], pDataIN.Length - 1 };
            return 0;
        }
    }
}
