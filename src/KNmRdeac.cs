/*
 * Exposes a data-access service to COM clients by forwarding each call over a WCF channel held in
 * one shared field. Set_Appserver must run first, because it builds that channel. ProgramLogin
 * then records the login payload. When some calls fail with a communication error or a timeout,
 * InicializaServer rebuilds the channel from the stored server and port and replays the stored
 * login. The failed call is then retried once. Every other failure is rethrown as a COMException,
 * and Dispose ends the channel by closing it or, if it has faulted, aborting it.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmRdeacBD.ServiceReference;
using KactusDiscovery;

namespace KNmRdeacBD
{
    /// <summary>
    /// COM contract for the wrapper's own methods. The fixed Guid gives COM clients a stable
    /// interface identity, so changing it or reordering members breaks clients built against the
    /// registered type.
    /// </summary>
    [Guid("0CC6BD7F-6149-4CDF-8398-4C174B3037D2")]
    [ComVisible(true)]
    public interface IKNmRdeac
    {
        void Set_Appserver(String servidor, String puerto);
        int ProgramLogin(object p_data_in, out object p_data_out, out String p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(object pDataIN, out Object pDataOUT, out String pStError);
    }

    /// <summary>
    /// COM-creatable class implementing both the interface above and Midas.IAppServer, all backed
    /// by the single channel in com. The ProgId is the name COM clients use to create it.
    /// </summary>
    [Guid("B2FA16B7-BBC3-4B16-BCA4-F74B05424269")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [ProgId("KNmRdeacBD.KNmRdeac")]
    public class KNmRdeac : IKNmRdeac, Midas.IAppServer, System.IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs. A proxy call made before then throws
        /// NullReferenceException, which most methods catch in their general handler and rethrow as
        /// a COMException carrying the type name.
        /// </summary>
        private IDataAccessService com;

        //Variables Glo
        private object g_data_in;
        /// <summary>
        /// Receives the login output during a reconnect; nothing else reads it here.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Error text from a reconnect login; becomes the COMException message when that login
        /// returns 1.
        /// </summary>
        private String g_Txterror;
        /// <summary>
        /// Endpoint saved by Set_Appserver so InicializaServer can rebuild the channel without the
        /// caller.
        /// </summary>
        private String g_servidor;
        private String g_puerto;

        //Mensaje Error
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KNmRdeac()
        {

        }

        #region Metodos IIS
        /// <summary>
        /// Reconnect sequence used by the retrying methods. It runs Set_Appserver with the last
        /// server and port, then ProgramLogin with the last login payload. It throws only when the
        /// login returns 1. A login that itself hits a communication error or timeout returns 0, so
        /// no exception is raised here and the caller goes on to its retry.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
               throw (new COMException(g_Txterror));
            }
        }
        #endregion

        #region Metodos WCF
        public void Set_Appserver(string servidor, String puerto)
        {
            // Saved before the channel is built so a later reconnect targets the same endpoint.
            g_servidor = servidor;
            g_puerto = puerto;
            // Each call builds a new channel and replaces the one held in com. The old channel is
            // aborted, not closed, so that it is released even when it has faulted.
            var wrapper = new ServiceWrapper<IDataAccessService>(servidor, puerto);
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            com = wrapper.Channel;
        }
        #endregion
        #region IAppServer Members

        /// <summary>
        /// Passes the update through to the service. On a communication error or timeout it
        /// reconnects and calls once more. The retry runs inside a catch block, so an exception
        /// from that second attempt propagates unconverted.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object result;

            try
            {
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is replaced with DBNull.Value, which COM interop passes to the
                // caller as a null variant rather than an empty reference.
                return result == null ? System.DBNull.Value : result;

            }
            catch (FaultException e)
            {
                throw (new COMException(e.Message));
            }
            catch (CommunicationException)
            {
                InicializaServer();

                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return result == null ? System.DBNull.Value : result;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return result == null ? System.DBNull.Value : result;
            }
            catch (Exception e)
            {
                throw (new COMException(e.GetType().FullName + e.Message));
            }
        }

        /// <summary>
        /// Normalises the COM arguments before forwarding them, because the contract needs a
        /// non-null command text and an object[] parameter list.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            // Worked case: a DBNull Params becomes "". That is not an object[], so the else branch
            // below sends the one-element array [""].
            if (Params is System.DBNull)
                Params = "";

            object[] arPar;
            // An existing object[] is sent as is. Any other value, including a scalar, is wrapped
            // as the single element of a new array.
            if ((Params is object[]) && !(Params is System.DBNull))
                arPar = (object[])Params;
            else
            {
                arPar = new object[1];
                arPar[0] = Params;
            }

            object _result;
            try
            {
                // arPar is passed by ref, but whatever the service returns in it is discarded. The
                // caller's Params is set to "" after each successful call.
                _result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arPar, ref OwnerData);
                Params = "";
                return _result;
            }
            catch (FaultException e)
            {
                throw (new COMException(e.Message));
            }
            catch (CommunicationException)
            {
                InicializaServer();

                _result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arPar, ref OwnerData);
                Params = "";
                return _result;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                _result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arPar, ref OwnerData);

                Params = "";
                return _result;
            }
            catch (Exception e)
            {
                throw (new COMException(e.GetType().FullName + e.Message));
            }
        }

        /// <summary>
        /// Data is cast to object[] before the try block. A non-array value therefore throws
        /// InvalidCastException directly rather than a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arPar;
            if (!(Data is System.DBNull))
                arPar = (object[])Data;
            else
            {
                // DBNull input is sent as the one-element array [""].
                arPar = new object[1];
                arPar[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, arPar);
            }
            catch (FaultException e)
            {
                throw (new COMException(e.Message));
            }
            catch (CommunicationException)
            {
                // Only a communication error triggers a reconnect and retry here. A timeout is
                // reported as a COMException built from the type name and the fixed Message text.
                InicializaServer();

                return com.AS_DataRequest(ProviderName, arPar);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw (new COMException(e.GetType().FullName + e.Message));
            }
        }

        /// <summary>
        /// Reconnects and retries once on a communication error. Timeouts and other failures become
        /// COMExceptions.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw (new COMException(e.Message));
            }
            catch (CommunicationException)
            {
                InicializaServer();

                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw (new COMException(e.GetType().FullName + e.Message));
            }
        }

        /// <summary>
        /// Same single-retry pattern as AS_GetProviderNames, with OwnerData passed by ref in both
        /// attempts.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw (new COMException(e.Message));
            }
            catch (CommunicationException)
            {
                InicializaServer();

                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw (new COMException(e.GetType().FullName + e.Message));
            }
        }

        /// <summary>
        /// Retries once after a communication error. Row and RequestType are forwarded unchanged.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw (new COMException(e.Message));
            }
            catch (CommunicationException)
            {
                InicializaServer();

                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw (new COMException(e.GetType().FullName + e.Message));
            }
        }

        /// <summary>
        /// Unlike the other IAppServer methods, a communication error here is not retried. It is
        /// rethrown with the exception's own message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw (new COMException(e.Message));
            }
            catch (CommunicationException e)
            {
                throw (new COMException(e.Message));
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw (new COMException(e.GetType().FullName + e.Message));
            }
        }
        #endregion

        /// <summary>
        /// Sends the login payload and returns the service's result code and error text. This is
        /// also the login that InicializaServer replays.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out String p_txtError)
        {
            object[] arPar;
            try
            {
                // Stored before the cast, so even a payload that fails the cast becomes the one
                // InicializaServer later replays.
                g_data_in = p_data_in;
                arPar = (object[])p_data_in;

                object[] arPar1;
                int result = com.ProgramLogin(arPar, out arPar1, out p_txtError);
                p_data_out = arPar1;
                return result;
            }
            catch (FaultException e)
            {
                throw (new COMException(e.Message));
            }
            catch (CommunicationException e)
            {
                // Communication and timeout failures do not throw. They return 0, set the output
                // to the boxed integer 0 and put the exception message in the error text.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw (new COMException(e.Message));
            }
        }
        /// <summary>
        /// Forwards a general-purpose request. A DBNull input is sent as [""], and any other value
        /// must be an object[] or the cast throws before the try block. Communication and timeout
        /// failures are not retried and report the fixed Message text.
        /// </summary>
        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            object[] arPar;
            if (pDataIN is System.DBNull)
            {
                arPar = new object[1];
                arPar[0] = "";
            }
            else
                arPar = (object[])pDataIN;
            try
            {
                object[] arPar1;
                int result = com.Generic(arPar, out arPar1);
                pDataOUT = arPar1;
                return result;
            }
            catch (FaultException e)
            {
                throw (new COMException(e.Message));
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw (new COMException(e.GetType().FullName + e.Message));
            }
        }
        /// <summary>
        /// Returns the service's date and time. This method and the four that follow do not retry;
        /// their COMException messages join the type name and the text with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw (new COMException(e.Message));
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw (new COMException(e.GetType().FullName + "  " + e.Message));
            }
        }
        /// <summary>
        /// Forwards the program code to the service. Failures are converted as described for
        /// BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw (new COMException(e.Message));
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw (new COMException(e.GetType().FullName + "  " + e.Message));
            }
        }
        /// <summary>
        /// The program array is cast inside the try block, so a wrong input type becomes a
        /// COMException carrying InvalidCastException and its message. The service's array is
        /// returned through pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arPar = (object[])pArrPrograma;

                object[] arPar1;
                com.BuscarPathProgramaArreglo(arPar, pStParams, pStTipUsua, pStCodUsua, out arPar1);
                pDataOUT = arPar1;
            }
            catch (FaultException e)
            {
                throw (new COMException(e.Message));
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw (new COMException(e.GetType().FullName + "  " + e.Message));
            }
        }
        /// <summary>
        /// Casts the input to object[] inside the try block and returns the service's integer
        /// result. Failures are not retried.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] arPar = (object[])pDataIN;
                return com.GenerarRMT(arPar);
            }
            catch (FaultException e)
            {
                throw (new COMException(e.Message));
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw (new COMException(e.GetType().FullName + "  " + e.Message));
            }
        }
        /// <summary>
        /// Casts the input to object[] and forwards it. Failures are not retried.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] arPar = (object[])pDataIN;
                com.AsignaEmpresa(arPar);
            }
            catch (FaultException e)
            {
                throw (new COMException(e.Message));
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw (new COMException(e.GetType().FullName + "  " + e.Message));
            }
        }
        /// <summary>
        /// Runs the request and returns the result code, output array and error text. On a
        /// communication error or timeout it reconnects and repeats the call once.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out Object pDataOUT, out String pStError)
        {
            try
            {
                object[] arPar = (object[])pDataIN;
                object[] arPar1;
                int result = com.EjecutarSQL(arPar, out arPar1, out pStError);
                pDataOUT = arPar1;
                return result;
            }
            catch (FaultException e)
            {
                throw (new COMException(e.Message));
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The cast is repeated because the arPar declared in the try block is out of scope
                // in this catch block.
                object[] arPar = (object[])pDataIN;
                object[] arPar1;
                int result = com.EjecutarSQL(arPar, out arPar1, out pStError);
                pDataOUT = arPar1;
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] arPar = (object[])pDataIN;
                object[] arPar1;
                int result = com.EjecutarSQL(arPar, out arPar1, out pStError);
                pDataOUT = arPar1;
                return result;
            }
            catch (Exception e)
            {
                throw (new COMException(e.GetType().FullName + "  " + e.Message));
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region IDisposable Members

        /// <summary>
        /// A faulted channel is aborted because calling Close on it throws. Any other state is
        /// closed so the service session can end normally. Disposing before Set_Appserver does
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }
        }
        #endregion
    }
}
