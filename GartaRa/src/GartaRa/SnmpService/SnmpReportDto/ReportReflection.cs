/*
 * Builds and exposes the Protobuf file descriptor for the report messages (Report with its nested
 * VariableDto and MibReportDto, plus HelloReply), so the runtime can parse, serialize and reflect
 * over them. A static constructor decodes an embedded serialized descriptor, resolves it against
 * the Timestamp well-known type, and binds each message to its CLR type and parser. Callers only
 * read Descriptor; the type initializer guarantees it is built once, before first use.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace GartaRa.SnmpService.SnmpReportDto {
public static class ReportReflection {
  #region Descriptor
  /// <summary>
  /// The descriptor is fully built by the time this getter returns, because the static constructor
  /// runs before any static member is accessed.
  /// </summary>
  public static pbr::FileDescriptor Descriptor {
    get { return descriptor; }
  }
  /// <summary>
  /// Assigned once in the static constructor and never changed afterwards.
  /// </summary>
  private static pbr::FileDescriptor descriptor;

  static ReportReflection() {
    // Base64 text of the serialized file descriptor, split into chunks and joined by string.Concat
    // before decoding into bytes.
    byte[] descriptorData = global::System.Convert.FromBase64String(
        string.Concat(
          "ChpncnBjL3Byb3RvYnVmL3JlcG9ydC5wcm90bxofZ29vZ2xlL3Byb3RvYnVm",
          "L3RpbWVzdGFtcC5wcm90byKkBwoGUmVwb3J0EgoKAklkGAEgASgJEhIKCkxv",
          "Y2F0aW9uSWQYAiABKAkSFwoPQWdlbnRNYWNBZGRyZXNzGAMgASgJEhYKDkFn",
          "ZW50SXBBZGRyZXNzGAQgASgJEhQKDEFnZW50VmVyc2lvbhgFIAEoCRISCgpS",
          "ZXBvcnRUeXBlGAYgASgJEjEKDVJlcG9ydEVuZFRpbWUYByABKAsyGi5nb29n",
          "bGUucHJvdG9idWYuVGltZXN0YW1wEhIKCkNMUlZlcnNpb24YCCABKAkSFwoP",
          "T3BlcmF0aW5nU3lzdGVtGAkgASgJEh4KFkluc3RhbGxlZE5ldEZyYW1ld29y",
          "a3MYCiADKAkSHgoRQXV0b1VwZGF0ZUVuYWJsZWQYCyABKAhIAIgBARIZCgxJ",
          "c1N0YW5kYWxvbmUYDCABKAhIAYgBARITCgZVc2VTU0wYDSABKAhIAogBARIi",
          "CgRNaWJzGA4gAygLMhQuUmVwb3J0Lk1pYlJlcG9ydER0bxpMCgtWYXJpYWJs",
          "ZUR0bxILCgNPaWQYASABKAkSDAoEVHlwZRgCIAEoBRINCgVWYWx1ZRgDIAEo",
          "CRITCgtCYXNlNjRWYWx1ZRgEIAEoCRqqAwoMTWliUmVwb3J0RHRvEgoKAklk",
          "GAEgASgJEg4KBlBvbGxJZBgCIAEoAxIUCgxTZXJpYWxOdW1iZXIYAyABKAkS",
          "EgoKTWFjQWRkcmVzcxgEIAEoCRIUCgxNYWNBZGRyZXNzZXMYBSADKAkSEQoJ",
          "QWNjb3VudElkGAYgASgJEhcKD0RhdGFDb2xsZWN0b3JJZBgHIAEoCRItCglT",
          "dGFydGVkQXQYCCABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0YW1wEi4K",
          "CkZpbmlzaGVkQXQYCSABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0YW1w",
          "EhEKCUlzU3VjY2VzcxgKIAEoCBIOCgZFcnJvcnMYCyABKAkSDAoEU2l6ZRgM",
          "IAEoBRIRCglJcEFkZHJlc3MYDSABKAkSEwoLU3lzT2JqZWN0SWQYDiABKAkS",
          "EgoKUHJpbnRlcktleRgPIAEoCRIRCglNb2RlbE5hbWUYECABKAkSEQoJQ29t",
          "bXVuaXR5GBEgASgJEiAKA01pYhgSIAMoCzITLlJlcG9ydC5WYXJpYWJsZUR0",
          "b0IUChJfQXV0b1VwZGF0ZUVuYWJsZWRCDwoNX0lzU3RhbmRhbG9uZUIJCgdf",
          "VXNlU1NMIh0KCkhlbGxvUmVwbHkSDwoHbWVzc2FnZRgBIAEoCTIyCgxDbG91",
          "ZE1pYndhbGsSIgoKUHVzaFJlcG9ydBIHLlJlcG9ydBoLLkhlbGxvUmVwbHli",
          "BnByb3RvMw=="));
    // FromGeneratedCode links the decoded bytes to the Timestamp file descriptor passed as a
    // dependency and maps each message to its CLR type and parser. The property name arrays are
    // paired with fields by position, so their order must match the field order in the encoded
    // data. Report's second array names AutoUpdateEnabled, IsStandalone and UseSSL as oneofs. Its
    // nested array has to list VariableDto and MibReportDto in the same order as the nested
    // messages.
    descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
        new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, },
        new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
          new pbr::GeneratedClrTypeInfo(typeof(global::GartaRa.SnmpService.SnmpReportDto.Report), global::GartaRa.SnmpService.SnmpReportDto.Report.Parser, new[]{ "Id", "LocationId", "AgentMacAddress", "AgentIpAddress", "AgentVersion", "ReportType", "ReportEndTime", "CLRVersion", "OperatingSystem", "InstalledNetFrameworks", "AutoUpdateEnabled", "IsStandalone", "UseSSL", "Mibs" }, new[]{ "AutoUpdateEnabled", "IsStandalone", "UseSSL" }, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::GartaRa.SnmpService.SnmpReportDto.Report.Types.VariableDto), global::GartaRa.SnmpService.SnmpReportDto.Report.Types.VariableDto.Parser, new[]{ "Oid", "Type", "Value", "Base64Value" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::GartaRa.SnmpService.SnmpReportDto.Report.Types.MibReportDto), global::GartaRa.SnmpService.SnmpReportDto.Report.Types.MibReportDto.Parser, new[]{ "Id", "PollId", "SerialNumber", "MacAddress", "MacAddresses", "AccountId", "DataCollectorId", "StartedAt", "FinishedAt", "IsSuccess", "Errors", "Size", "IpAddress", "SysObjectId", "PrinterKey", "ModelName", "Community", "Mib" }, null, null, null, null)}),
          new pbr::GeneratedClrTypeInfo(typeof(global::GartaRa.SnmpService.SnmpReportDto.HelloReply), global::GartaRa.SnmpService.SnmpReportDto.HelloReply.Parser, new[]{ "Message" }, null, null, null, null)
        }));
  }
  #endregion

}
}
#endregion Designer generated code
