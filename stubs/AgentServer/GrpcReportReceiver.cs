// Part of the agent server stand-in (see Program.cs): the gRPC receiver of CloudMibwalk.PushReport
// (unary, h2c). It speaks the gRPC framing itself and reads the Report message through the
// descriptor the agent carries (SnmpReportDto/ReportReflection.cs: report.proto, no package), so
// it needs no generated code. Each report is saved as JSON; the answer is a HelloReply.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;
using Microsoft.AspNetCore.Http;

namespace AgentServer
{
    /// <summary>
    /// Takes one unary PushReport call: Handle buffers the whole request body and reads its single
    /// gRPC frame, and Decode turns the Report bytes into JSON by walking the descriptor built from
    /// ReportProto and the Timestamp descriptor. The JSON is saved in ReceivedStore under the
    /// location id, and a HelloReply frame with grpc-status 0 goes back.
    /// </summary>
    public class GrpcReportReceiver
    {
        /// <summary>
        /// The serialized report.proto, the same bytes as in the agent's ReportReflection.
        /// </summary>
        private const string ReportProto =
            "ChpncnBjL3Byb3RvYnVmL3JlcG9ydC5wcm90bxofZ29vZ2xlL3Byb3RvYnVm" +
            "L3RpbWVzdGFtcC5wcm90byKkBwoGUmVwb3J0EgoKAklkGAEgASgJEhIKCkxv" +
            "Y2F0aW9uSWQYAiABKAkSFwoPQWdlbnRNYWNBZGRyZXNzGAMgASgJEhYKDkFn" +
            "ZW50SXBBZGRyZXNzGAQgASgJEhQKDEFnZW50VmVyc2lvbhgFIAEoCRISCgpS" +
            "ZXBvcnRUeXBlGAYgASgJEjEKDVJlcG9ydEVuZFRpbWUYByABKAsyGi5nb29n" +
            "bGUucHJvdG9idWYuVGltZXN0YW1wEhIKCkNMUlZlcnNpb24YCCABKAkSFwoP" +
            "T3BlcmF0aW5nU3lzdGVtGAkgASgJEh4KFkluc3RhbGxlZE5ldEZyYW1ld29y" +
            "a3MYCiADKAkSHgoRQXV0b1VwZGF0ZUVuYWJsZWQYCyABKAhIAIgBARIZCgxJ" +
            "c1N0YW5kYWxvbmUYDCABKAhIAYgBARITCgZVc2VTU0wYDSABKAhIAogBARIi" +
            "CgRNaWJzGA4gAygLMhQuUmVwb3J0Lk1pYlJlcG9ydER0bxpMCgtWYXJpYWJs" +
            "ZUR0bxILCgNPaWQYASABKAkSDAoEVHlwZRgCIAEoBRINCgVWYWx1ZRgDIAEo" +
            "CRITCgtCYXNlNjRWYWx1ZRgEIAEoCRqqAwoMTWliUmVwb3J0RHRvEgoKAklk" +
            "GAEgASgJEg4KBlBvbGxJZBgCIAEoAxIUCgxTZXJpYWxOdW1iZXIYAyABKAkS" +
            "EgoKTWFjQWRkcmVzcxgEIAEoCRIUCgxNYWNBZGRyZXNzZXMYBSADKAkSEQoJ" +
            "QWNjb3VudElkGAYgASgJEhcKD0RhdGFDb2xsZWN0b3JJZBgHIAEoCRItCglT" +
            "dGFydGVkQXQYCCABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0YW1wEi4K" +
            "CkZpbmlzaGVkQXQYCSABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0YW1w" +
            "EhEKCUlzU3VjY2VzcxgKIAEoCBIOCgZFcnJvcnMYCyABKAkSDAoEU2l6ZRgM" +
            "IAEoBRIRCglJcEFkZHJlc3MYDSABKAkSEwoLU3lzT2JqZWN0SWQYDiABKAkS" +
            "EgoKUHJpbnRlcktleRgPIAEoCRIRCglNb2RlbE5hbWUYECABKAkSEQoJQ29t" +
            "bXVuaXR5GBEgASgJEiAKA01pYhgSIAMoCzITLlJlcG9ydC5WYXJpYWJsZUR0" +
            "b0IUChJfQXV0b1VwZGF0ZUVuYWJsZWRCDwoNX0lzU3RhbmRhbG9uZUIJCgdf" +
            "VXNlU1NMIh0KCkhlbGxvUmVwbHkSDwoHbWVzc2FnZRgBIAEoCTIyCgxDbG91" +
            "ZE1pYndhbGsSIgoKUHVzaFJlcG9ydBIHLlJlcG9ydBoLLkhlbGxvUmVwbHli" +
            "BnByb3RvMw==";

        private static readonly MessageDescriptor ReportDescriptor = FileDescriptor
            .BuildFromByteStrings(new[] { TimestampReflection.Descriptor.SerializedData, ByteString.FromBase64(ReportProto) })
            .Last().MessageTypes.Single(m => m.Name == "Report");

        private readonly ReceivedStore _received;

        public GrpcReportReceiver(ReceivedStore received)
        {
            _received = received;
        }

        public async Task Handle(HttpContext context)
        {
            var body = new MemoryStream();
            await context.Request.Body.CopyToAsync(body, context.RequestAborted);
            var frame = body.ToArray();
            context.Response.ContentType = "application/grpc";
            // Length-prefixed message: compressed flag, 4-byte big-endian length, the message.
            if (frame.Length < 5 || frame[0] != 0)
            {
                context.Response.AppendTrailer("grpc-status", "12");
                context.Response.AppendTrailer("grpc-message", "Only one uncompressed message is accepted");
                return;
            }
            var length = (frame[1] << 24) | (frame[2] << 16) | (frame[3] << 8) | frame[4];
            var report = Decode(ReportDescriptor, new CodedInputStream(frame, 5, length));
            var location = report["LocationId"]?.GetValue<string>() ?? "unknown";
            _received.Log($"gRPC {context.Request.Path}");
            _received.Save("grpc-report", location, "json", report.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));

            // HelloReply { string message = 1; }
            var reply = new MemoryStream();
            var output = new CodedOutputStream(reply);
            output.WriteTag(1, WireFormat.WireType.LengthDelimited);
            output.WriteString($"Report {report["Id"]?.GetValue<string>()} received");
            output.Flush();
            var message = reply.ToArray();
            var header = new byte[] { 0, (byte)(message.Length >> 24), (byte)(message.Length >> 16), (byte)(message.Length >> 8), (byte)message.Length };
            await context.Response.Body.WriteAsync(header);
            await context.Response.Body.WriteAsync(message);
            context.Response.AppendTrailer("grpc-status", "0");
        }

        /// <summary>
        /// Field names from the descriptor; Timestamps as ISO 8601 UTC text.
        /// </summary>
        private static JsonObject Decode(MessageDescriptor descriptor, CodedInputStream input)
        {
            var result = new JsonObject();
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                var field = descriptor.FindFieldByNumber(WireFormat.GetTagFieldNumber(tag));
                if (field == null)
                {
                    input.SkipLastField();
                    continue;
                }
                JsonNode value;
                switch (field.FieldType)
                {
                    case FieldType.String: value = input.ReadString(); break;
                    case FieldType.Int32: value = input.ReadInt32(); break;
                    case FieldType.Int64: value = input.ReadInt64(); break;
                    case FieldType.Bool: value = input.ReadBool(); break;
                    case FieldType.Message:
                        var bytes = input.ReadBytes();
                        value = field.MessageType.FullName == Timestamp.Descriptor.FullName
                            ? Timestamp.Parser.ParseFrom(bytes).ToDateTime().ToString("O")
                            : Decode(field.MessageType, bytes.CreateCodedInput());
                        break;
                    // Fields of any other type, such as double, enum or bytes, are dropped here,
                    // whereas a Google.Protobuf parser would read them.
                    default:
                        input.SkipLastField();
                        continue;
                }
                if (field.IsRepeated)
                {
                    if (result[field.Name] is not JsonArray list)
                        result[field.Name] = list = new JsonArray();
                    list.Add(value);
                }
                else
                {
                    result[field.Name] = value;
                }
            }
            return result;
        }
    }
}
