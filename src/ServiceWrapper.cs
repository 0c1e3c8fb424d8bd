using System;
using KactusDiscovery;




namespace KNmAusenBD.ServiceReference {
    using System.CodeDom.Compiler;
    using System.ServiceModel;



    // Define contract for service
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmAusenWCF", SessionMode=SessionMode.Required)]
    public interface IAppServiceContract {
        
        [OperationContractAttribute(Action="http://kactus/IKNmAusenWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmAusenWCF/AS_ApplyUpdatesResponse"), ServiceKnownType(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        [OperationContractAttribute(Action="http://kactus/IKNmAusenWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmAusenWCF/AS_GetRecordsResponse"), ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);

        [OperationContractAttribute(Action="http://kactus/IKNmAusenWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmAusenWCF/AS_DataRequestResponse"), ServiceKnownType(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [OperationContractAttribute(Action="http://kactus/IKNmAusenWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmAusenWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [OperationContractAttribute(Action="http://kactus/IKNmAusenWCF/AS_GetParams", ReplyAction="http://kactus/IKNmAusenWCF/AS_GetParamsResponse"), ServiceKnownType(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);

        [OperationContractAttribute(Action="http://kactus/IKNmAusenWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmAusenWCF/AS_RowRequestResponse"), ServiceKnownType(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);

        [OperationContractAttribute(Action="http://kactus/IKNmAusenWCF/AS_Execute", ReplyAction="http://kactus/IKNmAusenWCF/AS_ExecuteResponse"), ServiceKnownType(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);

        [OperationContractAttribute(Action="http://kactus/IKNmAusenWCF/ProgramLogin", ReplyAction="http://kactus/IKNmAusenWCF/ProgramLoginResponse"), ServiceKnownType(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [OperationContractAttribute(Action="http://kactus/IKNmAusenWCF/Generic", ReplyAction="http://kactus/IKNmAusenWCF/GenericResponse"), ServiceKnownType(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [OperationContractAttribute(Action="http://kactus/IKNmAusenWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmAusenWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [OperationContractAttribute(Action="http://kactus/IKNmAusenWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmAusenWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [OperationContractAttribute(Action="http://kactus/IKNmAusenWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmAusenWCF/BuscarPathProgramaArregloResponse"), ServiceKnownType(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [OperationContractAttribute(Action="http://kactus/IKNmAusenWCF/GenerarRMT", ReplyAction="http://kactus/IKNmAusenWCF/GenerarRMTResponse"), ServiceKnownType(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [OperationContractAttribute(Action="http://kactus/IKNmAusenWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmAusenWCF/AsignaEmpresaResponse"), ServiceKnownType(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        [OperationContractAttribute(Action="http://kactus/IKNmAusenWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmAusenWCF/EjecutarSQLResponse"), ServiceKnownType(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [OperationContractAttribute(Action="http://kactus/IKNmAusenWCF/EnviarCorreo", ReplyAction="http://kactus/IKNmAusenWCF/EnviarCorreoResponse"), ServiceKnownType(typeof(object[]))]
        int EnviarCorreo(object[] pDataIn, out object[] pDataOut, out string pStError);
    }
}

namespace KactusDiscovery {
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using System.ServiceModel.Description;

    // Opens the session channel to the service servicio at the server's base address direccion
    public class ServiceWrapper<T> {

        public T Channel { get; }

        public ServiceWrapper(string direccion, string servicio) {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(direccion + "/" + servicio));
            KnownTypesBehavior.Apply(factory.Endpoint.Contract);
            Channel = factory.CreateChannel();
        }
    }

    // Mono builds the serializers of a synchronous operation without the operation's
    // known types (object[]); this behavior hands them in, to the client and the server alike.
    public class KnownTypesBehavior : DataContractSerializerOperationBehavior {

        private OperationDescription operation;

        public KnownTypesBehavior(OperationDescription operation) : base(operation) {
            this.operation = operation;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes) {
            return base.CreateSerializer(type, name, ns, operation.KnownTypes);
        }

        public static void Apply(ContractDescription contract) {
            foreach (OperationDescription operation in contract.Operations) {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesBehavior(operation));
            }
        }
    }
}
