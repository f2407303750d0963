/*
 * Exposes to COM clients a proxy that forwards Midas application-server calls and the
 * application's own calls to a WCF service through one channel held in com. Set_Appserver must run
 * first to build that channel. ProgramLogin should run next, since it records the login input that
 * InicializaServer replays after a reconnect. In several methods a CommunicationException, and in
 * some a TimeoutException, makes the proxy rebuild the channel, log in again and repeat the call
 * once; the other methods turn these into COMExceptions. Service faults and all other errors reach
 * COM callers as COMException, and Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using System.Net.NetworkInformation;
using System.ServiceModel;
using KactusDiscovery;
using KEdPlaacBD.ServiceReference;

namespace KEdPlaacBD
{
    [Guid("936FBD21-74D3-4D8E-9CFB-CA745139AF0A")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [ProgId("KEdPlaacBD.KEdPlaac")]
    public class KEdPlaac : Midas.IAppServer, IKEdPlaac, IDisposable
    {

        /// <summary>
        /// Text appended after the exception type name when a method reports a communication
        /// failure or timeout without retrying.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Null until Set_Appserver runs, so calling a forwarding method before it raises a
        /// NullReferenceException, which the general catch reports as a COMException.
        /// </summary>
        private IKEdPlaacWCF com;

        /// <summary>
        /// Login input saved by ProgramLogin; InicializaServer passes it back in to log in again on
        /// the new channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// g_data_out and g_Txterror receive the replayed login's outputs; the error text becomes
        /// the COMException message when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Endpoint saved by Set_Appserver so InicializaServer can rebuild the channel to the same
        /// host and port.
        /// </summary>
        private string g_host;
        private string g_port;

        // Cuando falle al llamar al metodo llama a este metodo el cual  vuelve a inializar el seerver de discovery en este 
        // metodo se almacena la iformacio necesaria para que se de nuevamente la inicializacion
        private void InicializaServer()
        {

            // Rebuilds the channel to the saved endpoint, aborting the old one first.
            Set_Appserver(g_host, g_port);
            // Replays the saved login on the new channel. Only a result of 1 throws here; a
            // communication failure or timeout during this login makes ProgramLogin return 0, and
            // the caller goes on to its repeated call.
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
            
        }


        // Metodo de inicializacion del service reference
        public void Set_Appserver(string host, string port)
        {
            //Se almacenan los datos para envar el mensaje y que inicialize el server de manera iterativa
            g_host = host;
            g_port = port;
            // Each call builds a new channel and replaces com. The earlier channel is aborted
            // first, since after a failure it is faulted and cannot be closed.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = new ServiceWrapper<IKEdPlaacWCF>(host, port).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        #region Metodos del ApplicationServer
        /// <summary>
        /// Both a communication failure and a timeout lead to one reconnect and one repeat of the
        /// same call with the same arguments.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object result;

            try
            {
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result is returned as DBNull.Value so that COM interop hands the caller a
                // null variant instead of an empty one.
                if (result == null)
                    return DBNull.Value;
                return result;
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            //En esta exeption se inicializa de nuevo todo el procedimiento
            catch (CommunicationException)
            {
                this.InicializaServer();

                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (result == null)
                    return DBNull.Value;
                return result;
            }
            //Ese mensaje es enviado cuando se cae el sevidor WCF
            catch (TimeoutException )
            {
                this.InicializaServer();

                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (result == null)
                    return DBNull.Value;
                return result;
            }
            catch (Exception exception)
            {
                // Type name and message are joined with no separator, for example
                // System.InvalidCastException followed directly by its message text.
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        /// <summary>
        /// Adapts COM-style arguments to the service contract, which takes the parameters as a ref
        /// object[] rather than a single object.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
           if (CommandText == null)
                CommandText = "";
            // A DBNull Params becomes an empty string and is then wrapped, so the service receives
            // a one-element array holding ""; an object[] is passed through as is, and any other
            // value is wrapped as the single element.
            if (Params is DBNull)
                Params = "";
            object[] param;
            if (Params is object[])
            {
                param = (object[])Params;
            }
            else
            {
                param = new object[1];
                param[0] = Params;
            }



                try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText,ref param, ref OwnerData);

                // Params is reset to an empty string after the call, so the caller never sees the
                // array the service may have written back through ref param.
                Params = "";
                return result;
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException)
            {
                // Same reconnect-and-repeat path as in AS_ApplyUpdates, reusing the already
                // adapted param array.
                this.InicializaServer();
               
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
    
              Params = "";
                return result;

            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                
                Params = "";
                return result;

            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
      
        }

        /// <summary>
        /// Data must be DBNull or an object[]; the cast happens before the try, so any other value
        /// raises InvalidCastException directly instead of a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] param;
            if (!(Data is DBNull))
            {
                param = (object[])Data;
            }
            else
            {
                // DBNull is sent as a one-element array holding an empty string.
                param = new object[1];
                param[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, param);
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();

                return com.AS_DataRequest(ProviderName, param);


            }
            catch (TimeoutException timeout)
            {
                // Unlike a communication failure, a timeout is not retried here; it is reported as
                // the type name followed by Message.
                throw new COMException(timeout.GetType().FullName + this.Message);

            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }

        }
        
        /// <summary>
        /// Takes no arguments, so only the channel state matters; a communication failure is
        /// retried once after a reconnect, while a timeout is reported.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);

            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return com.AS_GetProviderNames();

            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + this.Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }

        }

        /// <summary>
        /// OwnerData is passed by ref in both attempts, so whatever the service writes back reaches
        /// the COM caller through the same parameter.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);

            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + this.Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }

        }

        /// <summary>
        /// Follows the same pattern: one reconnect and repeat on a communication failure, none on a
        /// timeout.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {

            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);

            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + this.Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }

        }
       
        /// <summary>
        /// The only Midas method with no reconnect: a communication failure becomes a COMException
        /// carrying its own message, and Params and OwnerData are passed through by ref.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {

                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);

            }
            catch (CommunicationException communication)
            {
                throw new COMException(communication.Message);

            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + this.Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }

        }

        #endregion


        //Estos metodos son propios de el proyecto De INTERFAZ  Y DE LOS FORMULARIOS
        #region Metodos propios del aplicativo

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {

            try
            {


                // Saved before the cast and the call, so InicializaServer can replay exactly this
                // input later; it is stored even when the cast or the call then fails.
                g_data_in = p_data_in;
                // p_data_in must be an object[]; any other type raises InvalidCastException, which
                // the last catch reports with its message alone.
                object[] pDataIN = (object[])p_data_in;
                object[] pDataOUT;

                int result = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
               
                p_data_out = pDataOUT;
                return result;
            }
            catch (FaultException faultException)
            {
                // Caught ahead of CommunicationException, its base class, so service faults are
                // thrown rather than returned as a 0 result.
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException communication)
            {
                // Communication failures and timeouts do not throw here: p_data_out becomes a
                // boxed 0, the exception message goes to p_txtError, and the result is 0.
                p_data_out = 0;
                p_txtError = communication.Message;
                return 0;
            }
            catch (TimeoutException timeout)
            {
                p_data_out = 0;
                p_txtError = timeout.Message;
                return 0;
            }
            catch (Exception exception)
            {
                throw new COMException(exception.Message);
            }

        }
        /// <summary>
        /// Does not reconnect: communication failures and timeouts both become COMExceptions built
        /// from the type name and Message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {

            object[] pDATA;

            // DBNull is sent as a one-element array holding an empty string; any other value must
            // be an object[], and since this cast is outside the try a wrong type surfaces as
            // InvalidCastException.
            if (pDataIN is DBNull)
            {
                pDATA = new object[1];
                pDATA[0] = "";
            }
            else
                pDATA = (object[])pDataIN;
           
            try
            {
                


           object[] pDataOut;
           int result = com.Generic(pDATA, out pDataOut);

           pDataOUT = pDataOut;
           return result;
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException communication)
            {
                throw new COMException(communication.GetType().FullName + this.Message);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + this.Message);

            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        /// <summary>
        /// Returns the date the service reports; errors are reported with two spaces between the
        /// type name and the text, as in the methods that follow.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException communication)
            {
                throw new COMException(communication.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + this.Message);

            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        /// <summary>
        /// Sends the program code to the service and returns nothing; none of its failures triggers
        /// a reconnect.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
         
            try
            {
                 com.ActualizarSalidas(pStCodProg);
                 
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException communicationException)
            {
                throw new COMException(communicationException.GetType().FullName + "  " + this.Message);

            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + this.Message);

            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        
        #endregion


        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast sits inside the try, so a pArrPrograma that is not an object[] comes
                // back as a COMException naming InvalidCastException.
                object[] pDataIN = (object[])pArrPrograma;
                object[] pDataOut;

                 com.BuscarPathProgramaArreglo(pDataIN, pStParams, pStTipUsua, pStCodUsua, out pDataOut);

                pDataOUT = pDataOut;
               
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException communicationException)
            {
                throw new COMException(communicationException.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + this.Message);

            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        /// <summary>
        /// Casts the input inside the try and returns the service's integer result unchanged.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] pData = (object[])pDataIN;
                return com.GenerarRMT(pData);
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException communicationException)
            {
                throw new COMException(communicationException.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + this.Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        /// <summary>
        /// Same shape as GenerarRMT without a result; no reconnect on any failure.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] pData = (object[])pDataIN;
                 com.AsignaEmpresa(pData);

            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException communicationException)
            {
                throw new COMException(communicationException.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + this.Message);

            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        /// <summary>
        /// The only method outside the Midas group that reconnects and repeats the call, on both a
        /// communication failure and a timeout.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pData = (object[])pDataIN;
                object[] pDataOut;
               
                int result = com.EjecutarSQL(pData, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return result;
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            // pregunto si el servidor se cae o se pierde la comunicacion
            catch (CommunicationException)
            {
                this.InicializaServer();
                // The try block's locals are out of scope here, so the input is cast again before
                // the repeated call.
                object[] pData = (object[])pDataIN;
                object[] pDataOut;
                int result = com.EjecutarSQL(pData, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return result;

            }
            // pregunto si el servidor no responde luego de x tiempo lo cual indica que 
            // se cayo el servidor y que hay que reiniciar el application servert a un puerto primario
            catch (TimeoutException)
            {
                this.InicializaServer();
                object[] pData = (object[])pDataIN;
                object[] pDataOut;
                int result = com.EjecutarSQL(pData, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return result;

            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        /// <summary>
        /// Does nothing if Set_Appserver never ran.
        /// </summary>
        public void Dispose()
        {

          // Cierra la comunicacion; si el canal esta en falla lo aborta
          if(com != null)
            if (((IClientChannel)com).State == CommunicationState.Faulted)
            {
                ((IClientChannel)com).Abort();

            }
            else
                ((IClientChannel)com).Close();
        }
      
    }
    
}
