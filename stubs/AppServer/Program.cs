// Stand-in for the application server, which can't be had here. It hosts the contract of
// src/ServiceReference so that KNmRecin's code runs: it checks the login against the user and
// password it was started with, and answers the other calls with what it received.
// Run: mono AppServer.exe ADDRESS SERVICE USER PASSWORD   (e.g. localhost:8090 KNmRecinWCF usuario clave)
using System;
using System.ServiceModel;
using System.Threading;
using KNmRecinBD.ServiceReference;

namespace AppServer
{
    // IncludeExceptionDetailInFaults: without it Mono sends a generic text in place of a FaultException's own.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        public static string Service, User, Password;

        string user;
        object company;

        void RequireLogin()
        {
            if (user == null)
                throw new FaultException("No hay sesion iniciada: llame primero a ProgramLogin");
        }

        static string Text(object[] values)
        {
            return values == null ? "" : string.Join(",", values);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (pDataIN.Length == 2 && User.Equals(pDataIN[0]) && Password.Equals(pDataIN[1]))
            {
                user = User;
                pDataOUT = new object[] { user };
                pStError = "";
                return 0;
            }
            pDataOUT = null;
            pStError = "Usuario o clave incorrectos para " + pDataIN[0];
            return 1;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            RequireLogin();
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RequireLogin();
            RecsOut = Params.Length;
            return ProviderName + "|" + CommandText + "|" + Text(Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            RequireLogin();
            return ProviderName + "|" + Text(Data);
        }

        public object AS_GetProviderNames()
        {
            RequireLogin();
            return Service;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            RequireLogin();
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            RequireLogin();
            return ProviderName + "|" + Row + "|" + RequestType;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            RequireLogin();
            Params = ProviderName + "|" + CommandText + "|" + Params;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            RequireLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            RequireLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            RequireLogin();
            Console.WriteLine("Salida " + pStCodProg + " de " + user + " en " + company);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            RequireLogin();
            pDataOUT = new object[] { Text(pArrPrograma), pStParams, pStTipUsua, pStCodUsua };
        }

        public int GenerarRMT(object[] pDataIN)
        {
            RequireLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            RequireLogin();
            company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            RequireLogin();
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            AppServerService.Service = args[1];
            AppServerService.User = args[2];
            AppServerService.Password = args[3];
            string address = "net.tcp://" + args[0] + "/" + args[1];
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), address);
            host.Open();
            Console.WriteLine("Listening on " + address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
