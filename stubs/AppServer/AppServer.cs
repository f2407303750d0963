// Stand-in for the application server, which is a large program with its own database and is not
// rebuilt here. It serves IKEdPlaacWCF over net.tcp and computes every reply from the request and
// its own memory: tables are lists of rows per company and provider, shared by all sessions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Text.RegularExpressions;
using System.Threading;
using KactusDiscovery;
using KEdPlaacBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class AppServer : IKEdPlaacWCF
    {
        private static readonly Dictionary<string, Dictionary<string, List<object[]>>> Tables = new Dictionary<string, Dictionary<string, List<object[]>>>();
        private static readonly Dictionary<string, object> Params = new Dictionary<string, object>();
        public static readonly List<string> Salidas = new List<string>();

        private string user;
        private string company = "";

        public static void Main(string[] args)
        {
            Start(int.Parse(args[0]));
            Console.WriteLine("Listening on net.tcp://localhost:" + args[0] + "/IKEdPlaacWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Start(int port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServer));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKEdPlaacWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/IKEdPlaacWCF");
            KnownTypesSerializer.Apply(endpoint.Contract);
            host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
            host.Open();
            return host;
        }

        // The session's company's tables. Every call but the login goes through here, so a session
        // that has not logged in gets a fault.
        private Dictionary<string, List<object[]>> Company()
        {
            if (user == null)
                throw new FaultException("The session has not logged in");
            lock (Tables)
            {
                if (!Tables.ContainsKey(company))
                    Tables[company] = new Dictionary<string, List<object[]>>();
                return Tables[company];
            }
        }

        // A provider's table is made when create is true; else it must exist.
        private List<object[]> Table(string provider, bool create)
        {
            Dictionary<string, List<object[]>> tables = Company();
            if (!tables.ContainsKey(provider))
            {
                if (!create)
                    throw new FaultException("Unknown provider " + provider);
                tables[provider] = new List<object[]>();
            }
            return tables[provider];
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            lock (Tables)
                Table(ProviderName, true).AddRange(((object[])Delta).Cast<object[]>());
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            object key = Params.Length > 0 ? Params[0] : "";
            lock (Tables)
            {
                IEnumerable<object[]> rows = Table(ProviderName, false).Where(row => "".Equals(key) || Equals(row[0], key));
                object[] result = (Count < 0 ? rows : rows.Take(Count)).ToArray<object>();
                RecsOut = result.Length;
                return result;
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            lock (Tables)
                return Table(ProviderName, false).Where(row => Data.Contains(row[0])).ToArray<object>();
        }

        public object AS_GetProviderNames()
        {
            lock (Tables)
                return string.Join(",", Company().Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Company();
            lock (Tables)
                return Params.ContainsKey(ProviderName) ? Params[ProviderName] : null;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            lock (Tables)
                return Table(ProviderName, false).FirstOrDefault(row => Equals(row[0], Row));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Company();
            lock (Tables)
                AppServer.Params[ProviderName] = Params;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            if (pDataIN == null || pDataIN.Length < 2 || string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "User and password are required";
                return 1;
            }
            user = (string)pDataIN[0];
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Company();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Company();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Company();
            lock (Tables)
                Salidas.Add(pStCodProg);
            Console.WriteLine("Exit of program " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Company();
            pDataOUT = pArrPrograma.Select(code => (object)(pStParams + "\\" + code + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Company();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Company();
            company = (string)pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Company();
            Match select = Regex.Match((string)pDataIN[0], @"^\s*SELECT\s+\*\s+FROM\s+(\w+)\s*$", RegexOptions.IgnoreCase);
            pDataOUT = null;
            pStError = "";
            if (!select.Success)
            {
                pStError = "Statement not supported: " + pDataIN[0];
                return 1;
            }
            lock (Tables)
                pDataOUT = Table(select.Groups[1].Value, false).ToArray<object>();
            return 0;
        }
    }
}
