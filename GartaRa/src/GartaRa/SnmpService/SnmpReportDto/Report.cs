/*
 * Defines protobuf messages for an agent report: a Report with agent and host details and a list
 * of MibReportDto entries, each holding poll metadata and a list of VariableDto entries. Every
 * message writes itself through WriteTo, which hands control to InternalWriteTo, and CalculateSize
 * must predict exactly the bytes that method emits. Parsing goes through Parser or
 * MergeFrom(CodedInputStream) into InternalMergeFrom, which switches on each wire tag and fills
 * fields; nested lists are read and written through static FieldCodec instances. Tags a message
 * does not recognise are kept in _unknownFields and written back out, so a round trip keeps them.
 * Descriptors come from ReportReflection by index.
 */
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = System.Collections.Generic;
namespace GartaRa.SnmpService.SnmpReportDto {

  #region Messages
  /// <summary>
  /// Top-level message. String fields default to "" and reject null; the timestamp is null when
  /// absent; the three bools carry presence bits; the two lists are read-only references that
  /// callers fill in place.
  /// </summary>
  public sealed class Report : pb::IMessage<Report>
      , pb::IBufferMessage
  {
    /// <summary>
    /// A single shared parser; its factory creates an empty Report that the parse then fills
    /// through InternalMergeFrom.
    /// </summary>
    private static readonly pb::MessageParser<Report> _parser = new pb::MessageParser<Report>(() => new Report());
    /// <summary>
    /// Stays null until a tag with no matching field is read or merged in; every method that
    /// touches it checks for null first.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    /// <summary>
    /// Presence bits for the optional bools: 1 marks AutoUpdateEnabled, 2 IsStandalone and 4
    /// UseSSL. A clear bit means the field is unset, whatever the backing bool holds.
    /// </summary>
    private int _hasBits0;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<Report> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0 ties this class to the first message type in the file descriptor, so the order of
      // message types there must not change.
      get { return global::GartaRa.SnmpService.SnmpReportDto.ReportReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Report() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Report(Report other) : this() {
      // The presence bits are copied along with the backing bools, so a copy reports the same Has*
      // values as the source.
      _hasBits0 = other._hasBits0;
      id_ = other.id_;
      locationId_ = other.locationId_;
      agentMacAddress_ = other.agentMacAddress_;
      agentIpAddress_ = other.agentIpAddress_;
      agentVersion_ = other.agentVersion_;
      reportType_ = other.reportType_;
      // Timestamp is a mutable message, so it is cloned rather than shared; null stays null, which
      // keeps the field absent in the copy.
      reportEndTime_ = other.reportEndTime_ != null ? other.reportEndTime_.Clone() : null;
      cLRVersion_ = other.cLRVersion_;
      operatingSystem_ = other.operatingSystem_;
      // RepeatedField.Clone gives the copy its own list, so adding to one list does not change the
      // other.
      installedNetFrameworks_ = other.installedNetFrameworks_.Clone();
      autoUpdateEnabled_ = other.autoUpdateEnabled_;
      isStandalone_ = other.isStandalone_;
      useSSL_ = other.useSSL_;
      // For a list of messages the clone also clones each MibReportDto, so editing an entry in the
      // copy leaves the source untouched.
      mibs_ = other.mibs_.Clone();
      // UnknownFieldSet.Clone keeps null as null, so a source with no unknown fields gives a copy
      // with none.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Report Clone() {
      // A deep copy built by the copy constructor; strings are immutable and can be shared, while
      // messages and lists are duplicated.
      return new Report(this);
    }

    /// <summary>Field number for the "id" field.</summary>
    public const int IdFieldNumber = 1;
    /// <summary>
    /// Starts as "" rather than null, so Length checks elsewhere need no null test, and an empty
    /// value is neither written nor hashed.
    /// </summary>
    private string id_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Id {
      get { return id_; }
      set {
        // CheckNotNull throws on null, which keeps the "" instead of null rule that the Length
        // checks depend on; the other string setters do the same.
        id_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "locationId" field.</summary>
    public const int LocationIdFieldNumber = 2;
    private string locationId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string LocationId {
      get { return locationId_; }
      set {
        locationId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "agentMacAddress" field.</summary>
    public const int AgentMacAddressFieldNumber = 3;
    private string agentMacAddress_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string AgentMacAddress {
      get { return agentMacAddress_; }
      set {
        agentMacAddress_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "agentIpAddress" field.</summary>
    public const int AgentIpAddressFieldNumber = 4;
    private string agentIpAddress_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string AgentIpAddress {
      get { return agentIpAddress_; }
      set {
        agentIpAddress_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "agentVersion" field.</summary>
    public const int AgentVersionFieldNumber = 5;
    private string agentVersion_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string AgentVersion {
      get { return agentVersion_; }
      set {
        agentVersion_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "reportType" field.</summary>
    public const int ReportTypeFieldNumber = 6;
    private string reportType_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ReportType {
      get { return reportType_; }
      set {
        reportType_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "reportEndTime" field.</summary>
    public const int ReportEndTimeFieldNumber = 7;
    /// <summary>
    /// Null means the field is absent; the write, size, hash and merge code all test for null
    /// before they touch it.
    /// </summary>
    private global::Google.Protobuf.WellKnownTypes.Timestamp reportEndTime_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp ReportEndTime {
      get { return reportEndTime_; }
      set {
        // There is no null check here, so assigning null removes the timestamp from the output
        // instead of throwing.
        reportEndTime_ = value;
      }
    }

    /// <summary>Field number for the "CLRVersion" field.</summary>
    public const int CLRVersionFieldNumber = 8;
    private string cLRVersion_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string CLRVersion {
      get { return cLRVersion_; }
      set {
        cLRVersion_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "operatingSystem" field.</summary>
    public const int OperatingSystemFieldNumber = 9;
    private string operatingSystem_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string OperatingSystem {
      get { return operatingSystem_; }
      set {
        operatingSystem_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "installedNetFrameworks" field.</summary>
    public const int InstalledNetFrameworksFieldNumber = 10;
    /// <summary>
    /// Codec for each list element. Tag 82 is field 10 shifted left three bits with wire type 2
    /// (length-delimited): 10×8+2 = 82.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_installedNetFrameworks_codec
        = pb::FieldCodec.ForString(82);
    /// <summary>
    /// Read-only and without a setter; callers add or remove entries in place, and parsing and
    /// merging append to the same instance.
    /// </summary>
    private readonly pbc::RepeatedField<string> installedNetFrameworks_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<string> InstalledNetFrameworks {
      get { return installedNetFrameworks_; }
    }

    /// <summary>Field number for the "autoUpdateEnabled" field.</summary>
    public const int AutoUpdateEnabledFieldNumber = 11;
    /// <summary>
    /// Backing value only; the getter masks it with bit 1 of _hasBits0, so a value left here after
    /// ClearAutoUpdateEnabled is ignored.
    /// </summary>
    private bool autoUpdateEnabled_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool AutoUpdateEnabled {
      // Returns false when the presence bit is clear, even if the backing bool is still true after
      // a clear.
      get { return (_hasBits0 & 1) != 0 && autoUpdateEnabled_; }
      set {
        // Setting false still sets the bit, so an explicit false is written and merged, unlike a
        // field that was never set.
        _hasBits0 |= 1;
        autoUpdateEnabled_ = value;
      }
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasAutoUpdateEnabled {
      // Lets callers tell "never set" apart from "set to false"; both make the value getter return
      // false.
      get { return (_hasBits0 & 1) != 0; }
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearAutoUpdateEnabled() {
      // Only the presence bit is cleared; the backing bool keeps its old value, which the getter
      // then hides.
      _hasBits0 &= ~1;
    }

    /// <summary>Field number for the "isStandalone" field.</summary>
    public const int IsStandaloneFieldNumber = 12;
    private bool isStandalone_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool IsStandalone {
      // Same presence scheme as AutoUpdateEnabled, using bit 2 (value 2) of _hasBits0.
      get { return (_hasBits0 & 2) != 0 && isStandalone_; }
      set {
        _hasBits0 |= 2;
        isStandalone_ = value;
      }
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasIsStandalone {
      get { return (_hasBits0 & 2) != 0; }
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearIsStandalone() {
      // ~2 clears only bit 2, so the presence bits of the other two bools are unchanged.
      _hasBits0 &= ~2;
    }

    /// <summary>Field number for the "useSSL" field.</summary>
    public const int UseSSLFieldNumber = 13;
    private bool useSSL_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool UseSSL {
      // Same presence scheme, using bit 4 (value 4); together the three bools use the low three
      // bits of _hasBits0.
      get { return (_hasBits0 & 4) != 0 && useSSL_; }
      set {
        _hasBits0 |= 4;
        useSSL_ = value;
      }
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasUseSSL {
      get { return (_hasBits0 & 4) != 0; }
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearUseSSL() {
      _hasBits0 &= ~4;
    }

    /// <summary>Field number for the "mibs" field.</summary>
    public const int MibsFieldNumber = 14;
    /// <summary>
    /// Codec for the nested MibReportDto entries: tag 114 = 14×8+2, and each element is parsed with
    /// MibReportDto.Parser.
    /// </summary>
    private static readonly pb::FieldCodec<global::GartaRa.SnmpService.SnmpReportDto.Report.Types.MibReportDto> _repeated_mibs_codec
        = pb::FieldCodec.ForMessage(114, global::GartaRa.SnmpService.SnmpReportDto.Report.Types.MibReportDto.Parser);
    private readonly pbc::RepeatedField<global::GartaRa.SnmpService.SnmpReportDto.Report.Types.MibReportDto> mibs_ = new pbc::RepeatedField<global::GartaRa.SnmpService.SnmpReportDto.Report.Types.MibReportDto>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::GartaRa.SnmpService.SnmpReportDto.Report.Types.MibReportDto> Mibs {
      get { return mibs_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // A non-Report argument becomes null through "as", so the typed overload returns false for
      // it.
      return Equals(other as Report);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(Report other) {
      // A null argument is never equal, and the same instance is equal without comparing any
      // fields.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Strings compare by value. Since they cannot be null, "" on both sides counts as equal.
      if (Id != other.Id) return false;
      if (LocationId != other.LocationId) return false;
      if (AgentMacAddress != other.AgentMacAddress) return false;
      if (AgentIpAddress != other.AgentIpAddress) return false;
      if (AgentVersion != other.AgentVersion) return false;
      if (ReportType != other.ReportType) return false;
      // object.Equals returns true when both timestamps are null and false when only one is null,
      // before comparing by value.
      if (!object.Equals(ReportEndTime, other.ReportEndTime)) return false;
      if (CLRVersion != other.CLRVersion) return false;
      if (OperatingSystem != other.OperatingSystem) return false;
      // RepeatedField equality compares the counts and then each element in order, so the same
      // items in a different order are not equal.
      if(!installedNetFrameworks_.Equals(other.installedNetFrameworks_)) return false;
      // Goes through the masked getters, so an unset bool and an explicit false compare equal.
      // Hashing agrees: false.GetHashCode() is 0, so XOR leaves the hash unchanged in both cases.
      if (AutoUpdateEnabled != other.AutoUpdateEnabled) return false;
      if (IsStandalone != other.IsStandalone) return false;
      if (UseSSL != other.UseSSL) return false;
      if(!mibs_.Equals(other.mibs_)) return false;
      // The static Equals treats two null unknown-field sets as equal, so messages with no
      // unrecognised data match on this last check.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each non-default field. Fields left at their defaults
      // add nothing, which keeps the hash consistent with Equals.
      int hash = 1;
      if (Id.Length != 0) hash ^= Id.GetHashCode();
      if (LocationId.Length != 0) hash ^= LocationId.GetHashCode();
      if (AgentMacAddress.Length != 0) hash ^= AgentMacAddress.GetHashCode();
      if (AgentIpAddress.Length != 0) hash ^= AgentIpAddress.GetHashCode();
      if (AgentVersion.Length != 0) hash ^= AgentVersion.GetHashCode();
      if (ReportType.Length != 0) hash ^= ReportType.GetHashCode();
      if (reportEndTime_ != null) hash ^= ReportEndTime.GetHashCode();
      if (CLRVersion.Length != 0) hash ^= CLRVersion.GetHashCode();
      if (OperatingSystem.Length != 0) hash ^= OperatingSystem.GetHashCode();
      // List hashes are always mixed in; the hash of an empty list is a fixed value, so two empty
      // lists hash alike.
      hash ^= installedNetFrameworks_.GetHashCode();
      if (HasAutoUpdateEnabled) hash ^= AutoUpdateEnabled.GetHashCode();
      if (HasIsStandalone) hash ^= IsStandalone.GetHashCode();
      if (HasUseSSL) hash ^= UseSSL.GetHashCode();
      hash ^= mibs_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Returns a diagnostic JSON rendering; it is meant for logs, not as a wire format.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage calls back into InternalWriteTo through IBufferMessage; that method holds
      // the actual field writing.
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Fields are written in ascending field-number order, and a string is skipped when empty, so
      // a default value costs no bytes.
      if (Id.Length != 0) {
        // Tag 10 = field 1 × 8 + wire type 2; the string follows as a length prefix and then its
        // UTF-8 bytes.
        output.WriteRawTag(10);
        output.WriteString(Id);
      }
      if (LocationId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(LocationId);
      }
      if (AgentMacAddress.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(AgentMacAddress);
      }
      if (AgentIpAddress.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(AgentIpAddress);
      }
      if (AgentVersion.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(AgentVersion);
      }
      if (ReportType.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(ReportType);
      }
      if (reportEndTime_ != null) {
        // Tag 58 = 7×8+2; WriteMessage writes the timestamp's length and then its own fields.
        output.WriteRawTag(58);
        output.WriteMessage(ReportEndTime);
      }
      if (CLRVersion.Length != 0) {
        output.WriteRawTag(66);
        output.WriteString(CLRVersion);
      }
      if (OperatingSystem.Length != 0) {
        output.WriteRawTag(74);
        output.WriteString(OperatingSystem);
      }
      // Writes one tag-82 record per element and nothing when the list is empty.
      installedNetFrameworks_.WriteTo(ref output, _repeated_installedNetFrameworks_codec);
      if (HasAutoUpdateEnabled) {
        // Tag 88 = 11×8+0, a varint. The bool is written whenever its presence bit is set,
        // including an explicit false.
        output.WriteRawTag(88);
        output.WriteBool(AutoUpdateEnabled);
      }
      if (HasIsStandalone) {
        // Tag 96 = 12×8+0; tag 104 below is 13×8+0 for UseSSL.
        output.WriteRawTag(96);
        output.WriteBool(IsStandalone);
      }
      if (HasUseSSL) {
        output.WriteRawTag(104);
        output.WriteBool(UseSSL);
      }
      // Each MibReportDto is written as tag 114 followed by its length and its own bytes.
      mibs_.WriteTo(ref output, _repeated_mibs_codec);
      // Unrecognised fields captured during parsing go out last, so data this class has no fields
      // for survives a parse and rewrite.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Must mirror InternalWriteTo field for field. Every tag number used here is at most 127, so
      // each tag is one byte, hence the leading 1.
      int size = 0;
      if (Id.Length != 0) {
        // ComputeStringSize counts the length prefix plus the UTF-8 byte count. For example, "abc"
        // gives 1+3 = 4, and with the tag that is 5.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Id);
      }
      if (LocationId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(LocationId);
      }
      if (AgentMacAddress.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(AgentMacAddress);
      }
      if (AgentIpAddress.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(AgentIpAddress);
      }
      if (AgentVersion.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(AgentVersion);
      }
      if (ReportType.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ReportType);
      }
      if (reportEndTime_ != null) {
        // ComputeMessageSize includes the nested message's length prefix, matching what
        // WriteMessage emits.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ReportEndTime);
      }
      if (CLRVersion.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(CLRVersion);
      }
      if (OperatingSystem.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(OperatingSystem);
      }
      // Adds tag plus length-prefixed bytes for each element, or 0 for an empty list.
      size += installedNetFrameworks_.CalculateSize(_repeated_installedNetFrameworks_codec);
      if (HasAutoUpdateEnabled) {
        // One tag byte plus one varint byte, since true and false each encode in a single byte.
        size += 1 + 1;
      }
      if (HasIsStandalone) {
        size += 1 + 1;
      }
      if (HasUseSSL) {
        size += 1 + 1;
      }
      size += mibs_.CalculateSize(_repeated_mibs_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(Report other) {
      // A null source is ignored, so merging null leaves this message unchanged.
      if (other == null) {
        return;
      }
      // Only non-empty strings overwrite. A source holding "" cannot clear a value here; assign
      // the property directly to do that.
      if (other.Id.Length != 0) {
        Id = other.Id;
      }
      if (other.LocationId.Length != 0) {
        LocationId = other.LocationId;
      }
      if (other.AgentMacAddress.Length != 0) {
        AgentMacAddress = other.AgentMacAddress;
      }
      if (other.AgentIpAddress.Length != 0) {
        AgentIpAddress = other.AgentIpAddress;
      }
      if (other.AgentVersion.Length != 0) {
        AgentVersion = other.AgentVersion;
      }
      if (other.ReportType.Length != 0) {
        ReportType = other.ReportType;
      }
      // The timestamp is merged field by field, and one is created first if this message has none,
      // so a source's timestamp is never shared by reference.
      if (other.reportEndTime_ != null) {
        if (reportEndTime_ == null) {
          ReportEndTime = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        ReportEndTime.MergeFrom(other.ReportEndTime);
      }
      if (other.CLRVersion.Length != 0) {
        CLRVersion = other.CLRVersion;
      }
      if (other.OperatingSystem.Length != 0) {
        OperatingSystem = other.OperatingSystem;
      }
      // Lists are appended, not replaced: merging two entries into two existing ones leaves four,
      // duplicates included.
      installedNetFrameworks_.Add(other.installedNetFrameworks_);
      // Copied whenever the source's presence bit is set. A source holding an explicit false
      // therefore turns a true here into false, which an unset source would not do.
      if (other.HasAutoUpdateEnabled) {
        AutoUpdateEnabled = other.AutoUpdateEnabled;
      }
      if (other.HasIsStandalone) {
        IsStandalone = other.IsStandalone;
      }
      if (other.HasUseSSL) {
        UseSSL = other.UseSSL;
      }
      // Appends the source's MibReportDto references. The entries are not cloned here, so both
      // messages then hold the same instances.
      mibs_.Add(other.mibs_);
      // Combines both unknown-field sets; the result stays null only when both are null.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // ReadRawMessage drives InternalMergeFrom, so parsing into a message that already has data
      // merges into it instead of resetting it.
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or of the enclosing length-limited message,
      // which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      // Splitting on tag ranges cuts down comparisons. A tag inside a range that matches none of
      // its cases falls through to the unknown-field handling.
      if (tag <= 58U) {
        if (tag == 10) {
          // A repeated occurrence of a single string field overwrites the earlier one, so the last
          // value read wins.
          Id = input.ReadString();
          continue;
        }
        if (tag == 18) {
          LocationId = input.ReadString();
          continue;
        }
        if (tag == 26) {
          AgentMacAddress = input.ReadString();
          continue;
        }
        if (tag == 34) {
          AgentIpAddress = input.ReadString();
          continue;
        }
        if (tag == 42) {
          AgentVersion = input.ReadString();
          continue;
        }
        if (tag == 50) {
          ReportType = input.ReadString();
          continue;
        }
        if (tag == 58) {
          // If the timestamp already exists it is merged into rather than replaced, so two tag-58
          // records combine their fields.
          if (reportEndTime_ == null) {
            ReportEndTime = new global::Google.Protobuf.WellKnownTypes.Timestamp();
          }
          input.ReadMessage(ReportEndTime);
          continue;
        }
      }
      else if (tag <= 82U) {
        if (tag == 66) {
          CLRVersion = input.ReadString();
          continue;
        }
        if (tag == 74) {
          OperatingSystem = input.ReadString();
          continue;
        }
        if (tag == 82) {
          // Each tag-82 record appends one string; values spread over several records are
          // collected in order.
          installedNetFrameworks_.AddEntriesFrom(ref input, _repeated_installedNetFrameworks_codec);
          continue;
        }
      }
      else if (tag <= 96U) {
        if (tag == 88) {
          // The setter also sets the presence bit, so any value read, false included, counts as
          // present afterwards.
          AutoUpdateEnabled = input.ReadBool();
          continue;
        }
        if (tag == 96) {
          IsStandalone = input.ReadBool();
          continue;
        }
      }
      else {
        if (tag == 104) {
          UseSSL = input.ReadBool();
          continue;
        }
        // Each tag-114 record is parsed as one MibReportDto and appended to the list.
        if (tag == 114) {
          mibs_.AddEntriesFrom(ref input, _repeated_mibs_codec);
          continue;
        }
      }
      // Tags no case claims are stored here. This includes a known field number with a different
      // wire type, such as tag 80 (field 10 as a varint), which falls through the range up to 82.
      _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
      }
    }

    #region Nested types
    /// <summary>Container for nested types declared in the Report message type.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static class Types {
      /// <summary>
      /// Nested message for one SNMP variable: an oid, an integer type code and the value in text
      /// and Base64 form. All four fields are plain defaults-omitted fields without presence bits.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public sealed class VariableDto : pb::IMessage<VariableDto>
          , pb::IBufferMessage
      {
          /// <summary>
          /// Shared parser; MibReportDto's mib codec uses it to read each list element.
          /// </summary>
          private static readonly pb::MessageParser<VariableDto> _parser = new pb::MessageParser<VariableDto>(() => new VariableDto());
          private pb::UnknownFieldSet _unknownFields;

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public static pb::MessageParser<VariableDto> Parser { get { return _parser; } }

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public static pbr::MessageDescriptor Descriptor {
            // Index 0 among Report's nested types; VariableDto must remain the first nested
            // message declared.
            get { return global::GartaRa.SnmpService.SnmpReportDto.Report.Descriptor.NestedTypes[0]; }
          }

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          pbr::MessageDescriptor pb::IMessage.Descriptor {
            get { return Descriptor; }
          }

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public VariableDto() {
          }

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public VariableDto(VariableDto other) : this() {
            // Every field is an immutable string or an int, so a shallow copy is enough; only the
            // unknown fields need cloning.
            oid_ = other.oid_;
            type_ = other.type_;
            value_ = other.value_;
            base64Value_ = other.base64Value_;
            _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
          }

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public VariableDto Clone() {
            return new VariableDto(this);
          }

          /// <summary>Field number for the "oid" field.</summary>
          public const int OidFieldNumber = 1;
          private string oid_ = "";
          /// <summary>
          ///  SNMP Obj Identifier
          /// </summary>
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public string Oid {
            get { return oid_; }
            set {
              oid_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
          }

          /// <summary>Field number for the "type" field.</summary>
          public const int TypeFieldNumber = 2;
          /// <summary>
          /// A plain int whose zero default is treated as unset: a Type of 0 is neither written,
          /// hashed nor merged.
          /// </summary>
          private int type_;
          /// <summary>
          ///  Value Type: eg: Int32, Long, Octal etc each type is defined in Utl.Network.Dtos/MIBVariableType enum
          /// </summary>
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public int Type {
            get { return type_; }
            set {
              type_ = value;
            }
          }

          /// <summary>Field number for the "value" field.</summary>
          public const int ValueFieldNumber = 3;
          private string value_ = "";
          /// <summary>
          ///  Variable Value 
          /// </summary>
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public string Value {
            get { return value_; }
            set {
              value_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
          }

          /// <summary>Field number for the "base64Value" field.</summary>
          public const int Base64ValueFieldNumber = 4;
          private string base64Value_ = "";
          /// <summary>
          ///  Used for encoding values into Base64 string
          /// </summary>
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public string Base64Value {
            get { return base64Value_; }
            set {
              base64Value_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
          }

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public override bool Equals(object other) {
            // Other types become null through "as", so the comparison returns false for them.
            return Equals(other as VariableDto);
          }

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public bool Equals(VariableDto other) {
            if (ReferenceEquals(other, null)) {
              return false;
            }
            if (ReferenceEquals(other, this)) {
              return true;
            }
            // Compares the four fields in declaration order and then the unknown fields; the first
            // mismatch returns false.
            if (Oid != other.Oid) return false;
            if (Type != other.Type) return false;
            if (Value != other.Value) return false;
            if (Base64Value != other.Base64Value) return false;
            return Equals(_unknownFields, other._unknownFields);
          }

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public override int GetHashCode() {
            // Same XOR scheme as Report; a Type of 0 or an empty string adds nothing, so a default
            // instance hashes to 1 when it has no unknown fields.
            int hash = 1;
            if (Oid.Length != 0) hash ^= Oid.GetHashCode();
            if (Type != 0) hash ^= Type.GetHashCode();
            if (Value.Length != 0) hash ^= Value.GetHashCode();
            if (Base64Value.Length != 0) hash ^= Base64Value.GetHashCode();
            if (_unknownFields != null) {
              hash ^= _unknownFields.GetHashCode();
            }
            return hash;
          }

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public override string ToString() {
            return pb::JsonFormatter.ToDiagnosticString(this);
          }

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public void WriteTo(pb::CodedOutputStream output) {
            output.WriteRawMessage(this);
          }
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
            // Tags 10, 26 and 34 are length-delimited (fields 1, 3, 4); tag 16 = 2×8+0 carries
            // Type as a varint.
            if (Oid.Length != 0) {
              output.WriteRawTag(10);
              output.WriteString(Oid);
            }
            if (Type != 0) {
              output.WriteRawTag(16);
              // WriteInt32 encodes a negative value as a ten-byte varint, and ComputeInt32Size
              // counts the same, so the size and the write stay in step.
              output.WriteInt32(Type);
            }
            if (Value.Length != 0) {
              output.WriteRawTag(26);
              output.WriteString(Value);
            }
            if (Base64Value.Length != 0) {
              output.WriteRawTag(34);
              output.WriteString(Base64Value);
            }
            if (_unknownFields != null) {
              _unknownFields.WriteTo(ref output);
            }
          }

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public int CalculateSize() {
            // Mirrors InternalWriteTo; each field number is below 16, so each tag takes one byte.
            int size = 0;
            if (Oid.Length != 0) {
              size += 1 + pb::CodedOutputStream.ComputeStringSize(Oid);
            }
            if (Type != 0) {
              size += 1 + pb::CodedOutputStream.ComputeInt32Size(Type);
            }
            if (Value.Length != 0) {
              size += 1 + pb::CodedOutputStream.ComputeStringSize(Value);
            }
            if (Base64Value.Length != 0) {
              size += 1 + pb::CodedOutputStream.ComputeStringSize(Base64Value);
            }
            if (_unknownFields != null) {
              size += _unknownFields.CalculateSize();
            }
            return size;
          }

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public void MergeFrom(VariableDto other) {
            // Fields at their defaults in the source do not overwrite: a source Type of 0 leaves
            // an existing nonzero Type in place.
            if (other == null) {
              return;
            }
            if (other.Oid.Length != 0) {
              Oid = other.Oid;
            }
            if (other.Type != 0) {
              Type = other.Type;
            }
            if (other.Value.Length != 0) {
              Value = other.Value;
            }
            if (other.Base64Value.Length != 0) {
              Base64Value = other.Base64Value;
            }
            _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
          }

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public void MergeFrom(pb::CodedInputStream input) {
            input.ReadRawMessage(this);
          }
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
            uint tag;
            // Reads tags until the end of this nested message's bytes; the enclosing RepeatedField
            // codec sets that limit.
            while ((tag = input.ReadTag()) != 0) {
            // All known tags are at most 34, so a single range test covers them before the
            // individual checks.
            if (tag <= 34U) {
              if (tag == 10) {
                Oid = input.ReadString();
                continue;
              }
              if (tag == 16) {
                Type = input.ReadInt32();
                continue;
              }
              if (tag == 26) {
                Value = input.ReadString();
                continue;
              }
              if (tag == 34) {
                Base64Value = input.ReadString();
                continue;
              }
            }
            // Any other tag, including a known field number with an unexpected wire type, is kept
            // as an unknown field.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            }
          }
        }

      /// <summary>
      /// Nested message for the result of one poll: identifiers, MAC and IP details, start and
      /// finish timestamps, a success flag, an error text, a byte count, and a list of VariableDto
      /// entries under field 18.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
      [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
      public sealed class MibReportDto : pb::IMessage<MibReportDto>
          , pb::IBufferMessage
      {
          /// <summary>
          /// Shared parser; Report's mibs codec uses it to build each list element.
          /// </summary>
          private static readonly pb::MessageParser<MibReportDto> _parser = new pb::MessageParser<MibReportDto>(() => new MibReportDto());
          private pb::UnknownFieldSet _unknownFields;

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public static pb::MessageParser<MibReportDto> Parser { get { return _parser; } }

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public static pbr::MessageDescriptor Descriptor {
            // Index 1 among Report's nested types, so MibReportDto must remain the second nested
            // message declared.
            get { return global::GartaRa.SnmpService.SnmpReportDto.Report.Descriptor.NestedTypes[1]; }
          }

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          pbr::MessageDescriptor pb::IMessage.Descriptor {
            get { return Descriptor; }
          }

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public MibReportDto() {
          }

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public MibReportDto(MibReportDto other) : this() {
            // Strings and numbers are shared or copied as values; the lists and the timestamps get
            // their own copies below.
            id_ = other.id_;
            pollId_ = other.pollId_;
            serialNumber_ = other.serialNumber_;
            macAddress_ = other.macAddress_;
            macAddresses_ = other.macAddresses_.Clone();
            accountId_ = other.accountId_;
            dataCollectorId_ = other.dataCollectorId_;
            // Each timestamp is cloned separately, and null is kept, so a missing start or finish
            // time stays missing in the copy.
            startedAt_ = other.startedAt_ != null ? other.startedAt_.Clone() : null;
            finishedAt_ = other.finishedAt_ != null ? other.finishedAt_.Clone() : null;
            isSuccess_ = other.isSuccess_;
            errors_ = other.errors_;
            size_ = other.size_;
            ipAddress_ = other.ipAddress_;
            sysObjectId_ = other.sysObjectId_;
            printerKey_ = other.printerKey_;
            modelName_ = other.modelName_;
            community_ = other.community_;
            // Clones the list and, because VariableDto is a message type, each entry in it, so
            // edits to the copy's variables do not reach the source.
            mib_ = other.mib_.Clone();
            _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
          }

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public MibReportDto Clone() {
            return new MibReportDto(this);
          }

          /// <summary>Field number for the "id" field.</summary>
          public const int IdFieldNumber = 1;
          private string id_ = "";
          /// <summary>
          ///  SNMP Cycle ID
          /// </summary>
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public string Id {
            get { return id_; }
            set {
              id_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
          }

          /// <summary>Field number for the "pollId" field.</summary>
          public const int PollIdFieldNumber = 2;
          /// <summary>
          /// A long that is written as an int64 varint and left out when it is 0.
          /// </summary>
          private long pollId_;
          /// <summary>
          ///  Retrieve/Poll ID
          /// </summary>
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public long PollId {
            get { return pollId_; }
            set {
              pollId_ = value;
            }
          }

          /// <summary>Field number for the "serialNumber" field.</summary>
          public const int SerialNumberFieldNumber = 3;
          private string serialNumber_ = "";
          /// <summary>
          ///  Unique printer serial number. This is the primary key. If serial number is not available, then PrinterKey is used instead
          /// </summary>
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public string SerialNumber {
            get { return serialNumber_; }
            set {
              serialNumber_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
          }

          /// <summary>Field number for the "macAddress" field.</summary>
          public const int MacAddressFieldNumber = 4;
          private string macAddress_ = "";
          /// <summary>
          ///  Primary Mac Address Most used
          /// </summary>
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public string MacAddress {
            get { return macAddress_; }
            set {
              macAddress_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
          }

          /// <summary>Field number for the "macAddresses" field.</summary>
          public const int MacAddressesFieldNumber = 5;
          /// <summary>
          /// Codec tag 42 = 5×8+2; every MAC address string in the list is written under that tag.
          /// </summary>
          private static readonly pb::FieldCodec<string> _repeated_macAddresses_codec
              = pb::FieldCodec.ForString(42);
          /// <summary>
          /// Read-only list that callers fill in place; merging appends to it, so repeated merges
          /// can add duplicates.
          /// </summary>
          private readonly pbc::RepeatedField<string> macAddresses_ = new pbc::RepeatedField<string>();
          /// <summary>
          ///  All Mac Addressed discovered for this printer
          /// </summary>
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public pbc::RepeatedField<string> MacAddresses {
            get { return macAddresses_; }
          }

          /// <summary>Field number for the "accountId" field.</summary>
          public const int AccountIdFieldNumber = 6;
          private string accountId_ = "";
          /// <summary>
          ///  Not required, since each account is tied to a dataCollectorId for multitenant
          /// </summary>
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public string AccountId {
            get { return accountId_; }
            set {
              accountId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
          }

          /// <summary>Field number for the "dataCollectorId" field.</summary>
          public const int DataCollectorIdFieldNumber = 7;
          private string dataCollectorId_ = "";
          /// <summary>
          ///  Aka clientId for multi tenant accounts
          /// </summary>
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public string DataCollectorId {
            get { return dataCollectorId_; }
            set {
              dataCollectorId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
          }

          /// <summary>Field number for the "startedAt" field.</summary>
          public const int StartedAtFieldNumber = 8;
          /// <summary>
          /// Null means absent, as with Report.ReportEndTime; the setter accepts null and so can
          /// remove the field.
          /// </summary>
          private global::Google.Protobuf.WellKnownTypes.Timestamp startedAt_;
          /// <summary>
          ///  DateTimeOffset of when the poll was started
          /// </summary>
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public global::Google.Protobuf.WellKnownTypes.Timestamp StartedAt {
            get { return startedAt_; }
            set {
              startedAt_ = value;
            }
          }

          /// <summary>Field number for the "finishedAt" field.</summary>
          public const int FinishedAtFieldNumber = 9;
          private global::Google.Protobuf.WellKnownTypes.Timestamp finishedAt_;
          /// <summary>
          ///  DateTimeOffset of when the poll finished
          /// </summary>
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public global::Google.Protobuf.WellKnownTypes.Timestamp FinishedAt {
            get { return finishedAt_; }
            set {
              finishedAt_ = value;
            }
          }

          /// <summary>Field number for the "isSuccess" field.</summary>
          public const int IsSuccessFieldNumber = 10;
          /// <summary>
          /// A plain bool with no presence bit, unlike Report's bools: false is never written, so a
          /// parsed false cannot be told apart from an unset field.
          /// </summary>
          private bool isSuccess_;
          /// <summary>
          ///  Aggregated boolean, created for quicker result, rather than summating against pollErrors
          /// </summary>
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public bool IsSuccess {
            get { return isSuccess_; }
            set {
              isSuccess_ = value;
            }
          }

          /// <summary>Field number for the "errors" field.</summary>
          public const int ErrorsFieldNumber = 11;
          private string errors_ = "";
          /// <summary>
          ///  String denoting the failure
          /// </summary>
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public string Errors {
            get { return errors_; }
            set {
              errors_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
          }

          /// <summary>Field number for the "size" field.</summary>
          public const int SizeFieldNumber = 12;
          /// <summary>
          /// Written as an int32 varint when nonzero; a value of 0 is omitted and reads back as 0.
          /// </summary>
          private int size_;
          /// <summary>
          ///  Total bytes read during the poll
          /// </summary>
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public int Size {
            get { return size_; }
            set {
              size_ = value;
            }
          }

          /// <summary>Field number for the "ipAddress" field.</summary>
          public const int IpAddressFieldNumber = 13;
          private string ipAddress_ = "";
          /// <summary>
          ///  Printer ip address discovered
          /// </summary>
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public string IpAddress {
            get { return ipAddress_; }
            set {
              ipAddress_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
          }

          /// <summary>Field number for the "sysObjectId" field.</summary>
          public const int SysObjectIdFieldNumber = 14;
          private string sysObjectId_ = "";
          /// <summary>
          ///  Printers sysObjectId mib/oid
          /// </summary>
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public string SysObjectId {
            get { return sysObjectId_; }
            set {
              sysObjectId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
          }

          /// <summary>Field number for the "printerKey" field.</summary>
          public const int PrinterKeyFieldNumber = 15;
          private string printerKey_ = "";
          /// <summary>
          ///  Primary key prior to discovering the serial number
          /// </summary>
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public string PrinterKey {
            get { return printerKey_; }
            set {
              printerKey_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
          }

          /// <summary>Field number for the "modelName" field.</summary>
          public const int ModelNameFieldNumber = 16;
          private string modelName_ = "";
          /// <summary>
          ///  Printers model name
          /// </summary>
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public string ModelName {
            get { return modelName_; }
            set {
              modelName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
          }

          /// <summary>Field number for the "community" field.</summary>
          public const int CommunityFieldNumber = 17;
          private string community_ = "";
          /// <summary>
          ///  Read community for the poll
          /// </summary>
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public string Community {
            get { return community_; }
            set {
              community_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
          }

          /// <summary>Field number for the "mib" field.</summary>
          public const int MibFieldNumber = 18;
          /// <summary>
          /// Tag 146 = 18×8+2; it is above 127, so the codec writes it as two varint bytes, 146 and
          /// 1.
          /// </summary>
          private static readonly pb::FieldCodec<global::GartaRa.SnmpService.SnmpReportDto.Report.Types.VariableDto> _repeated_mib_codec
              = pb::FieldCodec.ForMessage(146, global::GartaRa.SnmpService.SnmpReportDto.Report.Types.VariableDto.Parser);
          /// <summary>
          /// Read-only list that callers fill in place; each entry is a VariableDto written under
          /// tag 146.
          /// </summary>
          private readonly pbc::RepeatedField<global::GartaRa.SnmpService.SnmpReportDto.Report.Types.VariableDto> mib_ = new pbc::RepeatedField<global::GartaRa.SnmpService.SnmpReportDto.Report.Types.VariableDto>();
          /// <summary>
          ///  Collection of Name Value Pairs
          /// </summary>
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public pbc::RepeatedField<global::GartaRa.SnmpService.SnmpReportDto.Report.Types.VariableDto> Mib {
            get { return mib_; }
          }

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public override bool Equals(object other) {
            // Returns false for any argument that is not a MibReportDto, null included.
            return Equals(other as MibReportDto);
          }

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public bool Equals(MibReportDto other) {
            if (ReferenceEquals(other, null)) {
              return false;
            }
            if (ReferenceEquals(other, this)) {
              return true;
            }
            if (Id != other.Id) return false;
            if (PollId != other.PollId) return false;
            if (SerialNumber != other.SerialNumber) return false;
            if (MacAddress != other.MacAddress) return false;
            // List equality depends on order, so the same MAC addresses listed in another order
            // make the messages unequal.
            if(!macAddresses_.Equals(other.macAddresses_)) return false;
            if (AccountId != other.AccountId) return false;
            if (DataCollectorId != other.DataCollectorId) return false;
            // object.Equals handles null on either side before the timestamps are compared by
            // value.
            if (!object.Equals(StartedAt, other.StartedAt)) return false;
            if (!object.Equals(FinishedAt, other.FinishedAt)) return false;
            if (IsSuccess != other.IsSuccess) return false;
            if (Errors != other.Errors) return false;
            if (Size != other.Size) return false;
            if (IpAddress != other.IpAddress) return false;
            if (SysObjectId != other.SysObjectId) return false;
            if (PrinterKey != other.PrinterKey) return false;
            if (ModelName != other.ModelName) return false;
            if (Community != other.Community) return false;
            // Compares the VariableDto entries pairwise in order using their own Equals.
            if(!mib_.Equals(other.mib_)) return false;
            return Equals(_unknownFields, other._unknownFields);
          }

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public override int GetHashCode() {
            // Same XOR scheme as the other messages; zero, false, empty strings and null
            // timestamps add nothing.
            int hash = 1;
            if (Id.Length != 0) hash ^= Id.GetHashCode();
            if (PollId != 0L) hash ^= PollId.GetHashCode();
            if (SerialNumber.Length != 0) hash ^= SerialNumber.GetHashCode();
            if (MacAddress.Length != 0) hash ^= MacAddress.GetHashCode();
            hash ^= macAddresses_.GetHashCode();
            if (AccountId.Length != 0) hash ^= AccountId.GetHashCode();
            if (DataCollectorId.Length != 0) hash ^= DataCollectorId.GetHashCode();
            if (startedAt_ != null) hash ^= StartedAt.GetHashCode();
            if (finishedAt_ != null) hash ^= FinishedAt.GetHashCode();
            // false.GetHashCode() is 0, so this test only skips work; the hash would be the same
            // without it.
            if (IsSuccess != false) hash ^= IsSuccess.GetHashCode();
            if (Errors.Length != 0) hash ^= Errors.GetHashCode();
            if (Size != 0) hash ^= Size.GetHashCode();
            if (IpAddress.Length != 0) hash ^= IpAddress.GetHashCode();
            if (SysObjectId.Length != 0) hash ^= SysObjectId.GetHashCode();
            if (PrinterKey.Length != 0) hash ^= PrinterKey.GetHashCode();
            if (ModelName.Length != 0) hash ^= ModelName.GetHashCode();
            if (Community.Length != 0) hash ^= Community.GetHashCode();
            hash ^= mib_.GetHashCode();
            if (_unknownFields != null) {
              hash ^= _unknownFields.GetHashCode();
            }
            return hash;
          }

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public override string ToString() {
            return pb::JsonFormatter.ToDiagnosticString(this);
          }

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public void WriteTo(pb::CodedOutputStream output) {
            output.WriteRawMessage(this);
          }
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
            // Written in ascending field-number order, and fields at their default value are
            // skipped.
            if (Id.Length != 0) {
              output.WriteRawTag(10);
              output.WriteString(Id);
            }
            // Tag 16 = 2×8+0, so PollId is written as a varint; a negative value takes ten bytes.
            if (PollId != 0L) {
              output.WriteRawTag(16);
              output.WriteInt64(PollId);
            }
            if (SerialNumber.Length != 0) {
              output.WriteRawTag(26);
              output.WriteString(SerialNumber);
            }
            if (MacAddress.Length != 0) {
              output.WriteRawTag(34);
              output.WriteString(MacAddress);
            }
            // The MAC address list sits between fields 4 and 6, following field-number order; an
            // empty list writes nothing.
            macAddresses_.WriteTo(ref output, _repeated_macAddresses_codec);
            if (AccountId.Length != 0) {
              output.WriteRawTag(50);
              output.WriteString(AccountId);
            }
            if (DataCollectorId.Length != 0) {
              output.WriteRawTag(58);
              output.WriteString(DataCollectorId);
            }
            if (startedAt_ != null) {
              output.WriteRawTag(66);
              output.WriteMessage(StartedAt);
            }
            if (finishedAt_ != null) {
              output.WriteRawTag(74);
              output.WriteMessage(FinishedAt);
            }
            if (IsSuccess != false) {
              // Tag 80 = 10×8+0. It is written only for true, which is why a false value is lost
              // on the wire.
              output.WriteRawTag(80);
              output.WriteBool(IsSuccess);
            }
            if (Errors.Length != 0) {
              output.WriteRawTag(90);
              output.WriteString(Errors);
            }
            if (Size != 0) {
              // Tag 96 = 12×8+0, varint; Size is omitted when it is 0.
              output.WriteRawTag(96);
              output.WriteInt32(Size);
            }
            if (IpAddress.Length != 0) {
              // Tags 106, 114 and 122 (fields 13, 14, 15) are the last ones that fit in a single
              // byte.
              output.WriteRawTag(106);
              output.WriteString(IpAddress);
            }
            if (SysObjectId.Length != 0) {
              output.WriteRawTag(114);
              output.WriteString(SysObjectId);
            }
            if (PrinterKey.Length != 0) {
              output.WriteRawTag(122);
              output.WriteString(PrinterKey);
            }
            if (ModelName.Length != 0) {
              // Field 16 gives tag 16×8+2 = 130, above 127, so it is written as a two-byte varint:
              // 130&127 = 2 with the high bit set is 130, then 130>>7 = 1.
              output.WriteRawTag(130, 1);
              output.WriteString(ModelName);
            }
            if (Community.Length != 0) {
              // Field 17 gives 17×8+2 = 138, which encodes the same way: 138 and then 1.
              output.WriteRawTag(138, 1);
              output.WriteString(Community);
            }
            // Each VariableDto goes out as tag 146 followed by its length and its own bytes.
            mib_.WriteTo(ref output, _repeated_mib_codec);
            // Unknown fields are written last so that data without a matching field is kept on a
            // rewrite.
            if (_unknownFields != null) {
              _unknownFields.WriteTo(ref output);
            }
          }

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public int CalculateSize() {
            // Must agree with InternalWriteTo byte for byte; fields 1 to 15 cost a one-byte tag,
            // and fields 16 and 17 cost two.
            int size = 0;
            if (Id.Length != 0) {
              size += 1 + pb::CodedOutputStream.ComputeStringSize(Id);
            }
            if (PollId != 0L) {
              // ComputeInt64Size gives the varint length, from 1 byte for values below 128 up to
              // 10 for negative values.
              size += 1 + pb::CodedOutputStream.ComputeInt64Size(PollId);
            }
            if (SerialNumber.Length != 0) {
              size += 1 + pb::CodedOutputStream.ComputeStringSize(SerialNumber);
            }
            if (MacAddress.Length != 0) {
              size += 1 + pb::CodedOutputStream.ComputeStringSize(MacAddress);
            }
            size += macAddresses_.CalculateSize(_repeated_macAddresses_codec);
            if (AccountId.Length != 0) {
              size += 1 + pb::CodedOutputStream.ComputeStringSize(AccountId);
            }
            if (DataCollectorId.Length != 0) {
              size += 1 + pb::CodedOutputStream.ComputeStringSize(DataCollectorId);
            }
            if (startedAt_ != null) {
              size += 1 + pb::CodedOutputStream.ComputeMessageSize(StartedAt);
            }
            if (finishedAt_ != null) {
              size += 1 + pb::CodedOutputStream.ComputeMessageSize(FinishedAt);
            }
            if (IsSuccess != false) {
              // One tag byte plus one byte for the encoded true.
              size += 1 + 1;
            }
            if (Errors.Length != 0) {
              size += 1 + pb::CodedOutputStream.ComputeStringSize(Errors);
            }
            if (Size != 0) {
              size += 1 + pb::CodedOutputStream.ComputeInt32Size(Size);
            }
            if (IpAddress.Length != 0) {
              size += 1 + pb::CodedOutputStream.ComputeStringSize(IpAddress);
            }
            if (SysObjectId.Length != 0) {
              size += 1 + pb::CodedOutputStream.ComputeStringSize(SysObjectId);
            }
            if (PrinterKey.Length != 0) {
              size += 1 + pb::CodedOutputStream.ComputeStringSize(PrinterKey);
            }
            if (ModelName.Length != 0) {
              // 2 covers the two-byte tag (130, 1) that InternalWriteTo emits for ModelName.
              size += 2 + pb::CodedOutputStream.ComputeStringSize(ModelName);
            }
            if (Community.Length != 0) {
              size += 2 + pb::CodedOutputStream.ComputeStringSize(Community);
            }
            // Adds the two-byte tag, the length prefix and the body size for each VariableDto
            // entry.
            size += mib_.CalculateSize(_repeated_mib_codec);
            if (_unknownFields != null) {
              size += _unknownFields.CalculateSize();
            }
            return size;
          }

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public void MergeFrom(MibReportDto other) {
            // Merging null is ignored and leaves every field as it was.
            if (other == null) {
              return;
            }
            if (other.Id.Length != 0) {
              Id = other.Id;
            }
            // A PollId of 0 in the source does not overwrite an existing value here.
            if (other.PollId != 0L) {
              PollId = other.PollId;
            }
            if (other.SerialNumber.Length != 0) {
              SerialNumber = other.SerialNumber;
            }
            if (other.MacAddress.Length != 0) {
              MacAddress = other.MacAddress;
            }
            // Appends without removing duplicates, so merging the same message twice lists each
            // address twice.
            macAddresses_.Add(other.macAddresses_);
            if (other.AccountId.Length != 0) {
              AccountId = other.AccountId;
            }
            if (other.DataCollectorId.Length != 0) {
              DataCollectorId = other.DataCollectorId;
            }
            // Timestamps are merged field by field, and one is created when this message has none,
            // so the source's instance is not shared.
            if (other.startedAt_ != null) {
              if (startedAt_ == null) {
                StartedAt = new global::Google.Protobuf.WellKnownTypes.Timestamp();
              }
              StartedAt.MergeFrom(other.StartedAt);
            }
            if (other.finishedAt_ != null) {
              if (finishedAt_ == null) {
                FinishedAt = new global::Google.Protobuf.WellKnownTypes.Timestamp();
              }
              FinishedAt.MergeFrom(other.FinishedAt);
            }
            // Only true is copied: a source with IsSuccess false cannot reset a true value here.
            if (other.IsSuccess != false) {
              IsSuccess = other.IsSuccess;
            }
            if (other.Errors.Length != 0) {
              Errors = other.Errors;
            }
            if (other.Size != 0) {
              Size = other.Size;
            }
            if (other.IpAddress.Length != 0) {
              IpAddress = other.IpAddress;
            }
            if (other.SysObjectId.Length != 0) {
              SysObjectId = other.SysObjectId;
            }
            if (other.PrinterKey.Length != 0) {
              PrinterKey = other.PrinterKey;
            }
            if (other.ModelName.Length != 0) {
              ModelName = other.ModelName;
            }
            if (other.Community.Length != 0) {
              Community = other.Community;
            }
            // Appends the source's VariableDto references without cloning them; both messages then
            // point to the same entries.
            mib_.Add(other.mib_);
            _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
          }

          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          public void MergeFrom(pb::CodedInputStream input) {
            input.ReadRawMessage(this);
          }
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
          [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
          [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
          void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
            uint tag;
            // Loops until ReadTag returns 0 at the end of this message's bytes.
            while ((tag = input.ReadTag()) != 0) {
            // The ranges split tags at 74 and 106, so each tag is tested against only part of the
            // list of cases.
            if (tag <= 74U) {
              if (tag == 10) {
                Id = input.ReadString();
                continue;
              }
              if (tag == 16) {
                PollId = input.ReadInt64();
                continue;
              }
              if (tag == 26) {
                SerialNumber = input.ReadString();
                continue;
              }
              if (tag == 34) {
                MacAddress = input.ReadString();
                continue;
              }
              if (tag == 42) {
                macAddresses_.AddEntriesFrom(ref input, _repeated_macAddresses_codec);
                continue;
              }
              if (tag == 50) {
                AccountId = input.ReadString();
                continue;
              }
              if (tag == 58) {
                DataCollectorId = input.ReadString();
                continue;
              }
              if (tag == 66) {
                // A second tag-66 record merges into the existing timestamp instead of replacing
                // it.
                if (startedAt_ == null) {
                  StartedAt = new global::Google.Protobuf.WellKnownTypes.Timestamp();
                }
                input.ReadMessage(StartedAt);
                continue;
              }
              if (tag == 74) {
                if (finishedAt_ == null) {
                  FinishedAt = new global::Google.Protobuf.WellKnownTypes.Timestamp();
                }
                input.ReadMessage(FinishedAt);
                continue;
              }
            }
            else if (tag <= 106U) {
              if (tag == 80) {
                // After parsing, IsSuccess is true only if a tag-80 record was read, since false
                // is never written.
                IsSuccess = input.ReadBool();
                continue;
              }
              if (tag == 90) {
                Errors = input.ReadString();
                continue;
              }
              if (tag == 96) {
                Size = input.ReadInt32();
                continue;
              }
              if (tag == 106) {
                IpAddress = input.ReadString();
                continue;
              }
            }
            else {
              if (tag == 114) {
                SysObjectId = input.ReadString();
                continue;
              }
              if (tag == 122) {
                PrinterKey = input.ReadString();
                continue;
              }
              // ReadTag decodes the two bytes 130 and 1 back to 130, so the multi-byte tags of
              // fields 16 and 17 compare as single numbers.
              if (tag == 130) {
                ModelName = input.ReadString();
                continue;
              }
              if (tag == 138) {
                Community = input.ReadString();
                continue;
              }
              // Each tag-146 record is parsed into a new VariableDto and appended to the list.
              if (tag == 146) {
                mib_.AddEntriesFrom(ref input, _repeated_mib_codec);
                continue;
              }
            }
            // Tags no case claims end up here, for example 146 with a wire type other than
            // length-delimited, since 18×8+0 = 144 does not match.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            }
          }
        }

      }
      #endregion

  }
  #endregion
}
