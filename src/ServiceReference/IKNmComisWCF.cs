namespace KNmComisBD.ServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmComisWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKNmComisWCF {
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmComisWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmComisWCF/AS_ApplyUpdatesResponse")]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmComisWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmComisWCF/AS_GetRecordsResponse")]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmComisWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmComisWCF/AS_DataRequestResponse")]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmComisWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmComisWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmComisWCF/AS_GetParams", ReplyAction="http://kactus/IKNmComisWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmComisWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmComisWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmComisWCF/AS_Execute", ReplyAction="http://kactus/IKNmComisWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmComisWCF/ProgramLogin", ReplyAction="http://kactus/IKNmComisWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmComisWCF/Generic", ReplyAction="http://kactus/IKNmComisWCF/GenericResponse")]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmComisWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmComisWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmComisWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmComisWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmComisWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmComisWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmComisWCF/GenerarRMT", ReplyAction="http://kactus/IKNmComisWCF/GenerarRMTResponse")]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmComisWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmComisWCF/AsignaEmpresaResponse")]
        void AsignaEmpresa(object[] pDataIN);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmComisWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmComisWCF/EjecutarSQLResponse")]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmComisWCF/DiviPol", ReplyAction="http://kactus/IKNmComisWCF/DiviPolResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int DiviPol(object[] pDataIn, out object[] pDataOut, out string pStError);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmComisWCF/ActualizarNmContr", ReplyAction="http://kactus/IKNmComisWCF/ActualizarNmContrResponse")]
        int ActualizarNmContr(object[] p_data_in, out object[] p_data_out, out string p_txterror);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmComisWCF/ActulizaDependencia", ReplyAction="http://kactus/IKNmComisWCF/ActulizaDependenciaResponse")]
        object ActulizaDependencia(object[] p_data_in, out object[] p_data_out, out string p_Texterror);
    }
}
