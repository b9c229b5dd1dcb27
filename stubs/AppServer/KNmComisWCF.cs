// Stand-in for the application server's KNmComisWCF service. Each session must log in first; every
// answer is computed from what the call received, and each call is printed with its arguments.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmComisBD.ServiceReference;

namespace KNmComisBD.AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmComisWCF : IKNmComisWCF
    {
        private string g_usuario;
        private readonly List<string> g_proveedores = new List<string>();

        private static string Texto(object valor)
        {
            object[] arr = valor as object[];
            if (arr != null)
                return "[" + string.Join(",", arr.Select(Texto)) + "]";
            return valor is string ? "\"" + valor + "\"" : Convert.ToString(valor);
        }

        /// <summary>
        /// Prints the call and refuses it while the session has not logged in.
        /// </summary>
        private void Recibir(string metodo, params object[] args)
        {
            Console.WriteLine(metodo + "(" + string.Join(", ", args.Select(Texto)) + ")");
            if (g_usuario == null)
                throw new FaultException("La sesión no ha iniciado: llame primero a ProgramLogin");
        }

        private void Proveedor(string metodo, string ProviderName, params object[] args)
        {
            Recibir(metodo, new object[] { ProviderName }.Concat(args).ToArray());
            if (!g_proveedores.Contains(ProviderName))
                g_proveedores.Add(ProviderName);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Proveedor("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Proveedor("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Params.Length;
            return ProviderName + ":" + CommandText + ":" + Texto(Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Proveedor("AS_DataRequest", ProviderName, (object)Data);
            return ProviderName + ":" + Texto(Data);
        }

        public object AS_GetProviderNames()
        {
            Recibir("AS_GetProviderNames");
            return string.Join(",", g_proveedores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Proveedor("AS_GetParams", ProviderName, OwnerData);
            return ProviderName + ":" + Texto(OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Proveedor("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return ProviderName + ":" + Texto(Row) + ":" + RequestType;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Proveedor("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            OwnerData = CommandText + ":" + Texto(Params) + ":" + Texto(OwnerData);
        }

        /// <summary>
        /// pDataIN[0] is the user: an empty or missing one is refused with 1 and a text.
        /// </summary>
        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin(" + Texto(pDataIN) + ")");
            pDataOUT = pDataIN;
            string usuario = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            if (usuario == "")
            {
                pStError = "Usuario no válido";
                return 1;
            }
            g_usuario = usuario;
            pStError = "";
            return 0;
        }

        /// <summary>
        /// The calls that take and give an array echo it: the result is its length.
        /// </summary>
        private int Eco(string metodo, object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Recibir(metodo, (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            return Eco("Generic", pDataIN, out pDataOUT, out _);
        }

        public DateTime BuscarFechaServidor()
        {
            Recibir("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Recibir("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Recibir("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Recibir("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Recibir("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            return Eco("EjecutarSQL", pDataIN, out pDataOUT, out pStError);
        }

        public int DiviPol(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Eco("DiviPol", pDataIn, out pDataOut, out pStError);
        }

        public int ActualizarNmContr(object[] p_data_in, out object[] p_data_out, out string p_txterror)
        {
            return Eco("ActualizarNmContr", p_data_in, out p_data_out, out p_txterror);
        }

        public object ActulizaDependencia(object[] p_data_in, out object[] p_data_out, out string p_Texterror)
        {
            return Eco("ActulizaDependencia", p_data_in, out p_data_out, out p_Texterror);
        }
    }
}
