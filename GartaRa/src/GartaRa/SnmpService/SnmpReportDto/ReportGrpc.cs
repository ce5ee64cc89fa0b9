// Written by hand in the style of grpc_csharp_plugin output, from the service that
// ReportReflection's descriptor declares: service CloudMibwalk { rpc PushReport(Report) returns
// (HelloReply); }. The proto file has no package, so the full service name is "CloudMibwalk" and
// the call goes to /CloudMibwalk/PushReport. Only the client side is written.
#pragma warning disable 0414, 1591
#region Designer generated code

using grpc = global::Grpc.Core;

namespace GartaRa.SnmpService.SnmpReportDto {
  public static partial class CloudMibwalk
  {
    static readonly string __ServiceName = "CloudMibwalk";

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static void __Helper_SerializeMessage(global::Google.Protobuf.IMessage message, grpc::SerializationContext context)
    {
      // Both messages of this file are buffer messages, so they are written straight into the
      // call's buffer.
      context.SetPayloadLength(message.CalculateSize());
      global::Google.Protobuf.MessageExtensions.WriteTo(message, context.GetBufferWriter());
      context.Complete();
    }

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static T __Helper_DeserializeMessage<T>(grpc::DeserializationContext context, global::Google.Protobuf.MessageParser<T> parser) where T : global::Google.Protobuf.IMessage<T>
    {
      return parser.ParseFrom(context.PayloadAsReadOnlySequence());
    }

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GartaRa.SnmpService.SnmpReportDto.Report> __Marshaller_Report = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::GartaRa.SnmpService.SnmpReportDto.Report.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::GartaRa.SnmpService.SnmpReportDto.HelloReply> __Marshaller_HelloReply = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::GartaRa.SnmpService.SnmpReportDto.HelloReply.Parser));

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::GartaRa.SnmpService.SnmpReportDto.Report, global::GartaRa.SnmpService.SnmpReportDto.HelloReply> __Method_PushReport = new grpc::Method<global::GartaRa.SnmpService.SnmpReportDto.Report, global::GartaRa.SnmpService.SnmpReportDto.HelloReply>(
        grpc::MethodType.Unary,
        __ServiceName,
        "PushReport",
        __Marshaller_Report,
        __Marshaller_HelloReply);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      get { return global::GartaRa.SnmpService.SnmpReportDto.ReportReflection.Descriptor.Services[0]; }
    }

    /// <summary>Client for CloudMibwalk</summary>
    public partial class CloudMibwalkClient : grpc::ClientBase<CloudMibwalkClient>
    {
      /// <summary>Creates a new client for CloudMibwalk</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public CloudMibwalkClient(grpc::ChannelBase channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for CloudMibwalk that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public CloudMibwalkClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected CloudMibwalkClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected CloudMibwalkClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      /// <summary>
      /// Blocking unary call: returns once the server has answered, and throws RpcException on a
      /// failed call.
      /// </summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::GartaRa.SnmpService.SnmpReportDto.HelloReply PushReport(global::GartaRa.SnmpService.SnmpReportDto.Report request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return PushReport(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::GartaRa.SnmpService.SnmpReportDto.HelloReply PushReport(global::GartaRa.SnmpService.SnmpReportDto.Report request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_PushReport, null, options, request);
      }
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::GartaRa.SnmpService.SnmpReportDto.HelloReply> PushReportAsync(global::GartaRa.SnmpService.SnmpReportDto.Report request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return PushReportAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::GartaRa.SnmpService.SnmpReportDto.HelloReply> PushReportAsync(global::GartaRa.SnmpService.SnmpReportDto.Report request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_PushReport, null, options, request);
      }
      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected override CloudMibwalkClient NewInstance(ClientBaseConfiguration configuration)
      {
        return new CloudMibwalkClient(configuration);
      }
    }

  }
}
#endregion
