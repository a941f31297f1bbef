/*
 * Exposes a remote application service to COM clients by forwarding each call over a WCF session
 * channel held in the `com` field. Each wrapper converts COM-style arguments into the `object[]`
 * shapes the contract expects. It also converts exceptions into `COMException`, and for some
 * failures returns a result instead of throwing. Set_Appserver must run first to create the
 * channel, and ProgramLogin next. Set_Appserver saves the address and service name, and
 * ProgramLogin saves the login input. Several wrappers call InicializaServer after a network or
 * timeout error, which replays those saved values and then retries the call once.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using Midas;
using KactusDiscovery;
using KNmRecinBD.ServiceReference;

namespace KNmRecinBD
{
    /// <summary>
    /// The fixed GUID keeps this interface's identity stable for COM clients, so changing it or
    /// reordering members breaks callers bound to the earlier layout.
    /// </summary>
    [Guid("E5BAF468-8F88-45F8-98D2-90F650C66C76")]
    [ComVisible(true)]
    public interface IKNmRecin
    {
        /// <summary>
        /// Must be called before any other member, because it creates the channel that every call
        /// here uses.
        /// </summary>
        void Set_Appserver(string serverAddress, string serviceName);

        /// <summary>
        /// On a network or timeout failure this returns 0 and puts the message in p_txtError
        /// instead of throwing.
        /// </summary>
        int ProgramLogin(Object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object	pDataIN, 
                    out object	pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma,
                                        string pStParams,
                                        string pStTipUsua,
                                        string pStCodUsua,
                                        out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(
                                object			pDataIN, 
                                out object		pDataOUT,
                                out string		pStError);
    }

    /// <summary>
    /// ProgId lets COM clients create the object by name, and AutoDual exposes the public members
    /// through a dual interface for both early and late binding.
    /// </summary>
    [Guid("DC9B7461-E4C1-4A35-A561-A45D4ECF1B39")]
    [ProgId("KNmRecinBD.KNmRecin")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class KNmRecin : IKNmRecin, IAppServer, IDisposable
    {
        /// <summary>
        /// Holds the current channel proxy. Set_Appserver replaces it, and it stays null until
        /// Set_Appserver runs.
        /// </summary>
        private IAppServerService com;

        /// <summary>
        /// The last input given to ProgramLogin, replayed by InicializaServer to log in again on a
        /// new channel.
        /// </summary>
        Object g_data_in;
        /// <summary>
        /// Receives the output of the replayed login in InicializaServer and is not read elsewhere
        /// here.
        /// </summary>
        Object g_data_out;
        String g_Txterror;
        /// <summary>
        /// Saved by Set_Appserver so InicializaServer can rebuild the channel with the same
        /// endpoint.
        /// </summary>
        String g_serverAddress;
        String g_serviceName;

        // Mensaje que se lanza por exception del server tambien se dice que truena por tiempo de sesion
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// A null result becomes DBNull.Value, which COM interop marshals as a variant null rather
        /// than an empty variant.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object AS_ApplyUpdatesRetorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (AS_ApplyUpdatesRetorno == null)
                    return DBNull.Value;
                else
                    return AS_ApplyUpdatesRetorno;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so it must be caught first.
                // Otherwise a server fault would trigger a reconnect and a retry instead of
                // passing the server's message back.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Reconnects, logs in again with the saved input, then repeats the call once. The
                // retry is outside any try, so a second failure leaves unconverted.
                InicializaServer();
                object AS_ApplyUpdatesRetorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (AS_ApplyUpdatesRetorno == null)
                    return DBNull.Value;
                else
                    return AS_ApplyUpdatesRetorno;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object AS_ApplyUpdatesRetorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (AS_ApplyUpdatesRetorno == null)
                    return DBNull.Value;
                else
                    return AS_ApplyUpdatesRetorno;
            }
            catch (Exception ex)
            {
                // The type name is joined to the message with no separator, for example
                // "System.InvalidCastException" directly followed by its text.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // Normalizes the COM arguments: a null CommandText becomes "", and a DBNull Params
            // becomes "" before being wrapped below.
            if (CommandText == null)
                CommandText = "";

            if (Params is DBNull)
                Params = "";

            object[] data_in;

            // A non-array Params is wrapped in a one-element array. Params = 5 gives {5}, and
            // DBNull gives {""}.
            if (Params is object[])
                data_in = (object[])Params;
            else
            {
                data_in = new object[1];
                data_in[0] = Params;
            }

            try
            {
                // data_in goes by ref, but whatever the service returns in it is not copied back
                // to the caller.
                object AS_GetRecordsRetorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref data_in, ref OwnerData);
                // Params is reset to "" after the call, so the caller's ref argument never returns
                // the service's parameter values.
                Params = "";
                return AS_GetRecordsRetorno;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                object AS_GetRecordsRetorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref data_in, ref OwnerData);
                Params = "";
                return AS_GetRecordsRetorno;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object AS_GetRecordsRetorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref data_in, ref OwnerData);
                Params = "";
                return AS_GetRecordsRetorno;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            // Starts as a one-element array so the DBNull case below only has to fill slot 0,
            // giving {""}.
            object[] data_in = new object[1];

            try
            {
                // Any other Data must already be an object[]. Otherwise the cast throws inside the
                // try, and the last handler reports it as a COMException.
                if (Data is DBNull)
                    data_in[0] = "";
                else
                    data_in = (object[])Data;

                return com.AS_DataRequest(ProviderName, data_in);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                // The retry reuses data_in as already built; it is outside any try, so a second
                // failure is not converted.
                return com.AS_DataRequest(ProviderName, data_in);
            }
            catch (TimeoutException ex)
            {
                // Timeouts are not retried here; the caller gets the type name followed by the
                // inactivity text held in Message.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Same single reconnect-and-retry as the other AS_ wrappers, because this call
                // needs no arguments to rebuild.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other AS_ wrappers, no failure is retried; network errors are only converted,
        /// so no login is replayed.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public int ProgramLogin(Object p_data_in,
								out Object p_data_out,
								out String p_txtError)
        {
            try
            {
                // Saved before the cast and the call, so InicializaServer replays this input even
                // if this login fails.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException, which the last handler converts
                // to a COMException with only its message.
                object[] pDataIN = (object[])p_data_in;
                object[] pDataOUT;

                // The service's array output is assigned to the COM-facing object out parameter
                // after the call.
                int retorno = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;

                return retorno;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Both out parameters must be set on every path, so a network failure yields a
                // boxed 0 for p_data_out and the exception text as the error.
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
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

        }

        /// <summary>
        /// Reconnects and logs in again. The contract requires a session, so a new channel starts
        /// with no login. This only works after Set_Appserver and ProgramLogin have both run once,
        /// because it replays g_serverAddress, g_serviceName and g_data_in.
        /// </summary>
        private void InicializaServer()
        {
            // Aborts the current channel and builds a new one from the saved endpoint values.
            Set_Appserver(g_serverAddress, g_serviceName);
            // The replayed login's output and error text land in g_data_out and g_Txterror.
            int retorno = ProgramLogin(g_data_in, out g_data_out, out g_Txterror);
            
            // Only a return of 1 throws. A 0, which ProgramLogin's own network and timeout
            // handlers return, continues, and the caller's retry then runs on the new channel.
            if (retorno == 1)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }

        public void Set_Appserver(string serverAddress, string serviceName)
        {
            g_serverAddress = serverAddress;
            g_serviceName = serviceName;
            // The earlier channel, open or faulted, is aborted before it is replaced. The values
            // are saved first so InicializaServer can rebuild with the same arguments.
            if (com != null)
                ((IClientChannel)com).Abort();
            // The proxy returned here is later cast to IClientChannel in Set_Appserver and
            // Dispose, so it must implement that interface.
            com = new ServiceWrapper<IAppServerService>(serverAddress,serviceName).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public void Dispose()
        {
            // A faulted channel is aborted instead of closed, because Close on a channel in the
            // Faulted state throws. A healthy channel is closed gracefully.
            if (com != null)
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] data_in;

            // A DBNull input becomes {""}. Any other value is cast before the try, so a non-array
            // input escapes as a raw InvalidCastException.
            if (pDataIN is DBNull)
            {
                data_in = new object[1];
                data_in[0] = "";
            }
            else
                data_in = (object[])pDataIN;


            try
            {
                object[] data_out;
                // The service's array output is copied to pDataOUT only after the call succeeds.
                int retorno = com.Generic(data_in, out data_out);
                pDataOUT = data_out;
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // No reconnect here: a network failure is reported with the inactivity text in
                // Message, prefixed by the exception type name.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // These messages use two spaces between the type name and the text, unlike the AS_
                // wrappers, which join them directly.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        // Este por no usarse en KNmLogin no se hizo con intento
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Network and timeout failures both produce the same inactivity text, so a caller
                // cannot tell them apart from the message.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(
                                            Object pArrPrograma,
                                            String pStParams,
                                            String pStTipUsua,
                                            String pStCodUsua,
                                            out Object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array input comes back as a COMException
                // naming InvalidCastException.
                object[] arrprograma =(object[]) pArrPrograma;
                object[] data_out;

                com.BuscarPathProgramaArreglo(arrprograma, pStParams,
                                                pStTipUsua,
                                                pStCodUsua,
                                                out data_out);
                // Only set on success; every failure path throws, so the out value is never read
                // after an error.
                pDataOUT = data_out;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Requires an object[]; the cast failing is reported through the last handler with
                // its type name.
                object[] data_in = (object[])pDataIN;

                return com.GenerarRMT(data_in);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Same conversion as GenerarRMT. The service call returns nothing, so errors are
                // the only feedback.
                object[] data_in = (object[])pDataIN;

                com.AsignaEmpresa(data_in);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(
                                object			pDataIN, 
                                out object		pDataOUT,
                                out string		pStError)
        {
            // Declared outside the try so the catch blocks can assign and reuse them for the
            // retry.
            object[] data_in;
            int retorno;
            object[] data_out;

            try
            {
                data_in = (object[])pDataIN;
						
                retorno = com.EjecutarSQL(data_in, out data_out, out pStError);

                pDataOUT = data_out;
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                // The cast is repeated because C# does not treat data_in as definitely assigned
                // inside a catch. Here it cannot fail, since reaching this handler means the first
                // cast succeeded.
                data_in = (object[])pDataIN;

                // The retried call is outside any try, so a second network failure or timeout
                // leaves without conversion to COMException.
                retorno = com.EjecutarSQL(data_in, out data_out, out pStError);

                pDataOUT = data_out;
                return retorno;
            }
            catch (TimeoutException ex)
            {
                // Timeouts follow the same reconnect, login and single-retry path as network
                // failures, unlike most non-AS_ wrappers here.
                InicializaServer();
                data_in = (object[])pDataIN;

                retorno = com.EjecutarSQL(data_in, out data_out, out pStError);

                pDataOUT = data_out;
                return retorno;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

    }

}
