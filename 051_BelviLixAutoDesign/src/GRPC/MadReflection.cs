/*
 * Holds the protobuf file descriptor for mad.proto, which the protobuf runtime uses to reflect
 * over the four request and reply messages of the gRPC service. The static constructor decodes the
 * embedded base64 text into descriptor bytes. It then builds the FileDescriptor once, with no
 * imported files, and binds each message to its CLR type, parser and property names. Descriptor
 * returns that cached instance.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace BelviLix.AutoDesign.GRPC {

  /// <summary>Holder for reflection information generated from mad.proto</summary>
  internal static partial class MadReflection {

    #region Descriptor
    /// <summary>File descriptor for mad.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Reading this property runs the static constructor first, so the field is already built
      // when it is returned.
      get { return descriptor; }
    }
    /// <summary>
    /// Written only by the static constructor.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    static MadReflection() {
      // The string parts are joined in order before decoding. Malformed base64 makes
      // FromBase64String throw, and that surfaces as a TypeInitializationException on every later
      // use of the class.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CgltYWQucHJvdG8ipwEKF01BREdSUENIYW5kc2hha2VSZXF1ZXN0EgsKA2Fw",
            "cBgBIAEoCRILCgNrZXkYAiABKAkSDwoHdmVyc2lvbhgDIAEoCRIPCgdjdWx0",
            "dXJlGAQgASgJEg0KBXRpdGxlGAUgASgJEgwKBGpzb24YBiABKAkSEQoJdGlt",
            "ZXN0YW1wGAcgASgJEg0KBW5vbmNlGAggASgJEhEKCXNpZ25hdHVyZRgJIAEo",
            "CSK3AQoVTUFER1JQQ0hhbmRzaGFrZVJlcGx5Eg8KB3N1Y2Nlc3MYASABKAgS",
            "EgoKc3RhdHVzQ29kZRgCIAEoCRIRCgllcnJvckNvZGUYAyABKAkSFwoPZnJp",
            "ZW5kbHlNZXNzYWdlGAQgASgJEhgKEGRldmVsb3Blck1lc3NhZ2UYBSABKAkS",
            "EwoLc2Vzc2lvbkd1aWQYBiABKAkSDQoFdG9rZW4YByABKAkSDwoHdmVyc2lv",
            "bhgIIAEoCSLSAQoOTUFER1JQQ1JlcXVlc3QSCwoDYXBwGAEgASgJEgsKA2tl",
            "eRgCIAEoCRIPCgd2ZXJzaW9uGAMgASgJEg8KB2N1bHR1cmUYBCABKAkSDQoF",
            "dGl0bGUYBSABKAkSDgoGbWV0aG9kGAYgASgJEgwKBGpzb24YByABKAkSEQoJ",
            "dGltZXN0YW1wGAggASgJEg0KBW5vbmNlGAkgASgJEhMKC3Nlc3Npb25HdWlk",
            "GAogASgJEg0KBXRva2VuGAsgASgJEhEKCXNpZ25hdHVyZRgMIAEoCSKHAQoM",
            "TUFER1JQQ1JlcGx5Eg8KB3N1Y2Nlc3MYASABKAgSEgoKc3RhdHVzQ29kZRgC",
            "IAEoCRIRCgllcnJvckNvZGUYAyABKAkSFwoPZnJpZW5kbHlNZXNzYWdlGAQg",
            "ASgJEhgKEGRldmVsb3Blck1lc3NhZ2UYBSABKAkSDAoEanNvbhgGIAEoCTJ+",
            "Cg5NQURHUlBDU2VydmljZRI9CglIYW5kc2hha2USGC5NQURHUlBDSGFuZHNo",
            "YWtlUmVxdWVzdBoWLk1BREdSUENIYW5kc2hha2VSZXBseRItCgtTZW5kTWVz",
            "c2FnZRIPLk1BREdSUENSZXF1ZXN0Gg0uTUFER1JQQ1JlcGx5QhqqAhdNYWdp",
            "Q0FELkF1dG9EZXNpZ24uR1JQQ2IGcHJvdG8z"));
      // The empty array means no imported files, and the outer nulls mean no top-level enums or
      // extensions. Each message's property names are paired with the descriptor's fields by
      // position, so their order must match the field order in the proto. The trailing nulls mean
      // no oneofs, nested enums, extensions or nested types.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::BelviLix.AutoDesign.GRPC.MADGRPCHandshakeRequest), global::BelviLix.AutoDesign.GRPC.MADGRPCHandshakeRequest.Parser, new[]{ "App", "Key", "Version", "Culture", "Title", "Json", "Timestamp", "Nonce", "Signature" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::BelviLix.AutoDesign.GRPC.MADGRPCHandshakeReply), global::BelviLix.AutoDesign.GRPC.MADGRPCHandshakeReply.Parser, new[]{ "Success", "StatusCode", "ErrorCode", "FriendlyMessage", "DeveloperMessage", "SessionGuid", "Token", "Version" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::BelviLix.AutoDesign.GRPC.MADGRPCRequest), global::BelviLix.AutoDesign.GRPC.MADGRPCRequest.Parser, new[]{ "App", "Key", "Version", "Culture", "Title", "Method", "Json", "Timestamp", "Nonce", "SessionGuid", "Token", "Signature" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::BelviLix.AutoDesign.GRPC.MADGRPCReply), global::BelviLix.AutoDesign.GRPC.MADGRPCReply.Parser, new[]{ "Success", "StatusCode", "ErrorCode", "FriendlyMessage", "DeveloperMessage", "Json" }, null, null, null, null)
          }));
    }
    #endregion

  }
}
