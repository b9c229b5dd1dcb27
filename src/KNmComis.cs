/*
 * Exposes a COM object that forwards each call to a WCF service channel held in a single field, so
 * a COM client can use the remote service like a local application server. Set_Appserver must run
 * before any other call, because it builds that channel and records the arguments needed to build
 * it again. Variant inputs are cast or wrapped into object arrays, and service outputs are copied
 * back through out parameters. Service faults become COMException carrying only their own text.
 * Some methods meet a transport failure or timeout by rebuilding the channel, replaying the stored
 * login and trying the call once more.
 */
using KactusDiscovery;
using KNmComisBD.ServiceReference;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmComisBD
{
    /// <summary>
    /// AutoDual makes COM interop generate a dual class interface, so COM clients can also reach
    /// the AS_ methods, which come from Midas.IAppServer and not from IKNmComis. The fixed Guid and
    /// ProgId keep the class identity the same from one build to the next.
    /// </summary>
    [Guid("C6C2E6EB-A3AE-4BE4-860A-32352E931050")]
    [ComVisible(true)]
    [ProgId("KNmComisBD.KNmComis")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class KNmComis : IKNmComis, Midas.IAppServer, IDisposable
    {
        #region metodos heredados del servidor Appserver de Métodos comunes - DataSnap
        /// <summary>
        /// Fixed text reported in place of the exception's own message in several timeout and
        /// transport-failure branches, placed right after the exception type name.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Proxy used by every forwarding method. It stays null until Set_Appserver runs, so an
        /// earlier call hits a NullReferenceException, which the general catch turns into a
        /// COMException whose text starts with that type name.
        /// </summary>
        private IKNmComisWCF com;
        /// <summary>
        /// Last input passed to ProgramLogin, kept so that a rebuilt channel can be logged in with
        /// the same data; it stays null if no login has happened.
        /// </summary>
        private Object g_data_in;
        /// <summary>
        /// Written only by the replayed login in InicializaServer; a boxed int here marks the
        /// transport-failure result of ProgramLogin.
        /// </summary>
        private Object g_data_out;
        /// <summary>
        /// Error text from the replayed login, used as the COMException message when the replay
        /// does not succeed.
        /// </summary>
        private string g_Txterror;
        private string g_valueA;
        private string g_valueB;

        /// <summary>
        /// Retries once after rebuilding the channel, for both transport failures and timeouts. An
        /// exception thrown by the retry, or the COMException from InicializaServer, leaves the
        /// method as it is, because the sibling catch clauses do not handle exceptions raised
        /// inside another catch block.
        /// </summary>
        public Object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM interop marshals as a Null variant
                // rather than an Empty one.
                return ret == null ? DBNull.Value : ret;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so catching it first sends
                // server-side faults back as a COM error instead of into the reconnect branch
                // below.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return ret == null ? DBNull.Value : ret;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return ret == null ? DBNull.Value : ret;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            //Esto es para hacer lo mismo que el server original
            if (CommandText == null)
                CommandText = "";
            // A DBNull Params becomes an empty string, which the next step wraps, so the service
            // receives a one-element array holding "".
            if (Params is DBNull)
                Params = "";

            object[] Parametros;

            // The service expects object[]. An array variant is passed as it is, and any other
            // value is wrapped; for example, Params = 5 becomes { 5 }.
            if (Params is Object[])
                Parametros = (Object[])Params;
            else
            {
                Parametros = new object[1];
                Parametros[0] = Params;
            }


            try
            {
                // Whatever the service writes back into Parametros is not copied to Params.
                object res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parametros, ref OwnerData);
                Params = ""; // el Servidor Queda con null, se lo agrego para tener el mismo con el server anterior.
                return res;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Same rule as AS_ApplyUpdates: one rebuild, then one repeat of the call with the
                // Parametros array prepared earlier.
                InicializaServer();
                object res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parametros, ref OwnerData);
                Params = ""; // el Servidor Queda con null, se lo agrego para tener el mismo con el server anterior.
                return res;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parametros, ref OwnerData);
                Params = ""; // el Servidor Queda con null, se lo agrego para tener el mismo con el server anterior.
                return res;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_DataRequest(string ProviderName, object Data)
        {
            object[] Parametros;
            // Data must be DBNull or an object array. The cast sits outside the try block, so any
            // other value raises InvalidCastException straight to the caller instead of a
            // COMException.
            if (!(Data is DBNull))
                Parametros = (object[])Data;
            else
            {
                // DBNull becomes a one-element array holding an empty string.
                Parametros = new object[1];
                Parametros[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, Parametros);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Only transport failures are retried here; a timeout is reported with the fixed
                // Message text instead of the exception's own.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, Parametros);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_GetProviderNames()
        {
            try
            {
                // Handled like AS_DataRequest: one retry after a transport failure, and the fixed
                // text on timeout.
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
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // Same handling as AS_GetProviderNames. OwnerData is passed by ref, so the retry
                // sends whatever the failed call may have left in it.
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
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Same handling as AS_GetParams: a single rebuild and retry on transport failure,
                // no retry on timeout.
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
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // No branch here rebuilds the channel. A transport failure is reported with its
                // own message, and a timeout with the fixed text.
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
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        #region Metodos del KHR
        public int ProgramLogin(object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, so a login that later fails can still be replayed by
                // InicializaServer, which calls this same method with the stored value.
                g_data_in = p_data_in;
                // The cast is inside the try, so a non-array input becomes a COMException through
                // the general catch.
                Object[] pDataIN = (Object[])p_data_in;
                Object[] pDataOUT;
                int res = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return res;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Transport failures and timeouts are reported through the return value and
                // p_txtError rather than an exception, and the channel is not rebuilt.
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

        public int Generic(object pDataIN, out Object pDataOUT)
        {
            Object[] pData;
            // DBNull input becomes a one-element array holding an empty string. Any other
            // non-array value fails the cast outside the try, as in AS_DataRequest.
            if (pDataIN is DBNull)
            {
                pData = new Object[1];
                pData[0] = "";
            }
            else
                pData = (Object[])pDataIN;
            try
            {
                Object[] pOUT;
                int res = com.Generic(pData, out pOUT);
                pDataOUT = pOUT;
                return res;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // No retry here: transport failures and timeouts both surface as the type name
                // followed by Message.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // Returns the service's DateTime unchanged. Every failure becomes a COMException,
                // so the caller never receives a default date.
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Not retried; the text puts two spaces between the exception type name and
                // Message, as do most of the methods below.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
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
                // Forwarded with no retry. A null pStCodProg is passed on to the service as it is.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                // The array cast is inside the try, so an input of the wrong type becomes a
                // COMException whose text names InvalidCastException.
                Object[] pArr = (Object[])pArrPrograma;
                Object[] pData;
                com.BuscarPathProgramaArreglo(pArr, pStParams, pStTipUsua, pStCodUsua, out pData);
                pDataOUT = pData;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                Object[] pData = (Object[])pDataIN;
                // Returns the service's integer result unchanged. Transport failures throw rather
                // than produce a value.
                return com.GenerarRMT(pData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Same cast rule as GenerarRMT; nothing comes back from the service except
                // possible failures.
                Object[] pData = (Object[])pDataIN;
                com.AsignaEmpresa(pData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion

        /* 
         * METODOS PERSONALIZADOS
         *
         */



        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            try
            {
                // A non-array input throws InvalidCastException, which reaches the general catch
                // below and is not retried.
                Object[] pData = (Object[])pDataIN;
                Object[] pOUT;
                int pIntEjecutar = com.EjecutarSQL(pData, out pOUT, out pStError);
                pDataOUT = pOUT;
                return pIntEjecutar;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // The input is cast again because the variables of the try block are out of scope
                // here. The call is then repeated once on the rebuilt channel, and a timeout gets
                // the same treatment below.
                InicializaServer();
                Object[] pData = (Object[])pDataIN;
                Object[] pOUT;
                int pIntEjecutar = com.EjecutarSQL(pData, out pOUT, out pStError);
                pDataOUT = pOUT;
                return pIntEjecutar;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                Object[] pData = (Object[])pDataIN;
                Object[] pOUT;
                int pIntEjecutar = com.EjecutarSQL(pData, out pOUT, out pStError);
                pDataOUT = pOUT;
                return pIntEjecutar;
            }

            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int DiviPol(Object pDataIn, out Object pDataOut, out string pStError)
        {
            try
            {
                Object[] pData = (Object[])pDataIn;
                Object[] pOUT;
                // The service sets pStError. Every catch branch throws, so callers see it only
                // after a successful call.
                int pInDivipol = com.DiviPol(pData, out pOUT, out pStError);
                pDataOut = pOUT;
                return pInDivipol;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int ActualizarNmContr(Object p_data_in, out Object p_data_out, out string p_txterror)
        {
            try
            {
                Object[] pData = (Object[])p_data_in;
                Object[] pOUT;
                // Forwarded as in DiviPol, with no retry. The service's integer result and error
                // text pass straight through.
                int pIntEjecutar = com.ActualizarNmContr(pData, out pOUT, out p_txterror);
                p_data_out = pOUT;
                return pIntEjecutar;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public Object ActulizaDependencia(object p_data_in, out object p_data_out, out string p_Texterror)
        {
            try
            {
                Object[] pData = (Object[])p_data_in;
                Object[] pOUT;

                // The service's result is returned as an object, not an int, so the COM caller
                // receives whatever variant the service sends back.
                object pIntRetorna = com.ActulizaDependencia(pData, out pOUT, out p_Texterror);
                p_data_out = pOUT;
                return pIntRetorna;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }
        /// <summary>
        /// This rebuilds the channel from the stored address values and then replays the last
        /// login. It depends on Set_Appserver and ProgramLogin having been called earlier on this
        /// instance. A login result of 1 raises the server's error text as a COM error, and a
        /// transport failure of the login raises its text.
        /// </summary>
        private void InicializaServer()
        {
            // Runs from inside catch blocks, so any exception raised here, including the
            // COMException below, leaves the calling method directly and is not wrapped by that
            // method's other catch clauses.
            Set_Appserver(g_valueA, g_valueB);
            // Transport failures inside ProgramLogin return 0 with the placeholder output 0, so
            // that output stops the retry as well.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1 || g_data_out is int)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// The values are kept so that InicializaServer can rebuild the channel with the same
        /// arguments. Calling this aborts the previous channel and replaces it.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // On the first call com is null, so nothing is aborted. Abort drops the old channel at
            // once and, unlike Close, does not throw when that channel is faulted.
            if (com != null)
                ((IClientChannel)com).Abort();
            // Every later call goes through this new proxy, including the replayed login in
            // InicializaServer.
            com = new ServiceWrapper<IKNmComisWCF>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        public void Dispose()
        {
            // Disposing before Set_Appserver has run does nothing.
            if (com != null)
            {
                // Close on a faulted channel throws, so a faulted channel is aborted instead; a
                // channel in any other state is closed normally.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                {
                    (com as IClientChannel).Close();
                }
            }


        }
    }
}
