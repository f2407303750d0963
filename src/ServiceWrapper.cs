using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the net.tcp channel to the application server at host and port. The service is
    /// named after the contract.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                "net.tcp://" + host + ":" + port + "/" + typeof(T).Name);
            KnownTypesSerializer.Apply(factory.Endpoint.Contract);
            Channel = factory.CreateChannel();
        }
    }

    /// <summary>
    /// Hands each operation's own known types ([ServiceKnownType]) to its serializer, which Mono
    /// does not do for synchronous operations. Used by the client and by the service host alike.
    /// </summary>
    public class KnownTypesSerializer : DataContractSerializerOperationBehavior
    {
        private readonly OperationDescription operation;

        public KnownTypesSerializer(OperationDescription operation) : base(operation)
        {
            this.operation = operation;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, operation.KnownTypes);
        }

        public static void Apply(ContractDescription contract)
        {
            foreach (OperationDescription operation in contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesSerializer(operation));
            }
        }
    }
}
