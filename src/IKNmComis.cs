/*
 * Declares the COM-visible interface, with a fixed Guid, through which COM clients reach the
 * component's own operations, next to the Midas.IAppServer members the implementing class also
 * exposes. Set_Appserver must come first, because it creates the service channel that every other
 * call uses. Inputs and outputs are typed as Object so that COM variants holding arrays can pass
 * through; the implementation casts them to object[].
 */
using System;
using System.Runtime.InteropServices;

namespace KNmComisBD
{
    [Guid("93482FBE-E25D-4554-BE4D-8BF8DD5F366C")]
    [ComVisible(true)]
    public interface IKNmComis
    {
        /*
          *METODOS PROPIOS
          * 
          */
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
        int DiviPol(Object pDataIn, out Object pDataOut, out string pStError);
        int ActualizarNmContr(Object p_data_in, out Object p_data_out, out string p_txterror);
        Object ActulizaDependencia(object p_data_in, out object p_data_out, out string p_Texterror);
       
    }
}
