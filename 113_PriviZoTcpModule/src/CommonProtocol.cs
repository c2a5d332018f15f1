/*
 * Defines the protobuf-net message contracts for the TCP module. CommonProtocol is an envelope of
 * two required header messages plus an optional opaque byte payload. The other classes are
 * standalone bodies named for register, transfer, acknowledgement, file and unregister exchanges.
 * Each class only stores values: protobuf-net reads the ProtoMember tag numbers, required flags,
 * data formats and DefaultValue attributes to decide what goes on the wire. Every class implements
 * IExtensible, so fields it does not know are kept on read and written back when the object is
 * serialized again. The tag numbers and field types form the wire contract, so changing either
 * stops older encodings from decoding.
 */
using System;
using ProtoBuf;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using System.ComponentModel;
namespace PriviZo.TcpModule
{
#pragma warning disable 1591, 0612, 3021
  #region Messages
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"CommonProtocol")]
  public partial class CommonProtocol : global::ProtoBuf.IExtensible
  {
 
   
    /// <summary>
    /// Envelope header with tag 1. It has no initializer, so a freshly constructed CommonProtocol
    /// holds null here until a CommonHeader is assigned.
    /// </summary>
    private CommonProtocol.CommonHeader _CommHeader;
    /// <summary>
    /// IsRequired = true makes protobuf-net always write this member. Tags 1 and 2 are the headers;
    /// tag 3 is the payload.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"CommHeader", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public CommonProtocol.CommonHeader CommHeader
    {
      get { return _CommHeader; }
      set { _CommHeader = value; }
    }
    /// <summary>
    /// Second required header, tag 2. Like CommHeader it starts as null on a new instance and has
    /// to be filled before the envelope is complete.
    /// </summary>
    private CommonProtocol.PPTCommonHeader _PPTHeader;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"PPTHeader", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public CommonProtocol.PPTCommonHeader PPTHeader
    {
      get { return _PPTHeader; }
      set { _PPTHeader = value; }
    }
    /// <summary>
    /// Optional raw payload carried as a length-prefixed byte field. While it stays null it equals
    /// the DefaultValue, so protobuf-net writes nothing for tag 3.
    /// </summary>
    private byte[] _Data = null;
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"Data", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public byte[] Data
    {
      get { return _Data; }
      set { _Data = value; }
    }
    /// <summary>
    /// Holds any tags this class does not declare, so a message from a newer peer keeps its extra
    /// fields through a decode/encode round trip.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    /// <summary>
    /// Delegates to protobuf-net, which creates the extension store only when createIfMissing is
    /// true and otherwise may hand back the current, possibly null, reference.
    /// </summary>
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

      
      [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"CommonHeader")]
    public partial class CommonHeader : global::ProtoBuf.IExtensible
    {
      /// <summary>
      /// Routing header: CommandId, SeqId and Version are required and always written, while
      /// FromUid and BizType are optional and omitted when they hold their defaults.
      /// </summary>
      private uint _CommandId;
      /// <summary>
      /// TwosComplement on an unsigned field is a plain varint. Values 0 to 127 take one byte, and
      /// 300 takes two bytes (0xAC 0x02).
      /// </summary>
      [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"CommandId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
      public uint CommandId
      {
        get { return _CommandId; }
        set { _CommandId = value; }
      }
      private uint _SeqId;
      [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"SeqId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
      public uint SeqId
      {
        get { return _SeqId; }
        set { _SeqId = value; }
      }
      private uint _Version;
      [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"Version", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
      public uint Version
      {
        get { return _Version; }
        set { _Version = value; }
      }
      /// <summary>
      /// Starts as "" and matches DefaultValue(""), so an unset sender id adds nothing to the
      /// encoded header. A reader gets "" both when the sender wrote "" and when the field is
      /// absent.
      /// </summary>
      private string _FromUid = "";
      [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"FromUid", DataFormat = global::ProtoBuf.DataFormat.Default)]
      [global::System.ComponentModel.DefaultValue("")]
      public string FromUid
      {
        get { return _FromUid; }
        set { _FromUid = value; }
      }
      /// <summary>
      /// Signed varint: 0 is the default and is skipped, but a negative value is sign-extended to
      /// 64 bits and costs ten bytes on the wire.
      /// </summary>
      private int _BizType = default(int);
      [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"BizType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
      [global::System.ComponentModel.DefaultValue(default(int))]
      public int BizType
      {
        get { return _BizType; }
        set { _BizType = value; }
      }
      private global::ProtoBuf.IExtension extensionObject;
      global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

      [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"PPTCommonHeader")]
    public partial class PPTCommonHeader : global::ProtoBuf.IExtensible
    {
      /// <summary>
      /// Second envelope header. Its four required members identify a shell (type and id) and a
      /// controller (type and id). The two optional To* members name a target and fall back to 0
      /// and "".
      /// </summary>
      private uint _PPTShellType;
      [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"PPTShellType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
      public uint PPTShellType
      {
        get { return _PPTShellType; }
        set { _PPTShellType = value; }
      }
      /// <summary>
      /// Required string with no initializer, so it is null on a new instance. A sender must assign
      /// it along with ControllerId.
      /// </summary>
      private string _PPTShellId;
      [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"PPTShellId", DataFormat = global::ProtoBuf.DataFormat.Default)]
      public string PPTShellId
      {
        get { return _PPTShellId; }
        set { _PPTShellId = value; }
      }
      private uint _ControllerType;
      [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"ControllerType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
      public uint ControllerType
      {
        get { return _ControllerType; }
        set { _ControllerType = value; }
      }
      private string _ControllerId;
      [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"ControllerId", DataFormat = global::ProtoBuf.DataFormat.Default)]
      public string ControllerId
      {
        get { return _ControllerId; }
        set { _ControllerId = value; }
      }
      /// <summary>
      /// Optional target type. Because 0 is the DefaultValue, sending 0 and leaving the field out
      /// look the same to the receiver.
      /// </summary>
      private uint _ToControllerType = default(uint);
      [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"ToControllerType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
      [global::System.ComponentModel.DefaultValue(default(uint))]
      public uint ToControllerType
      {
        get { return _ToControllerType; }
        set { _ToControllerType = value; }
      }
      /// <summary>
      /// Optional target id, "" by default and then not written. Together with ToControllerType it
      /// is the only part of this header a sender can leave out.
      /// </summary>
      private string _ToControllerId = "";
      [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"ToControllerId", DataFormat = global::ProtoBuf.DataFormat.Default)]
      [global::System.ComponentModel.DefaultValue("")]
      public string ToControllerId
      {
        get { return _ToControllerId; }
        set { _ToControllerId = value; }
      }
      private global::ProtoBuf.IExtension extensionObject;
      global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
  
  }
  

  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"ControllerRegister")]
  public partial class ControllerRegister : global::ProtoBuf.IExtensible
  { 
    /// <summary>
    /// Registration body. SecureCode is required and starts as "", so it is written even when
    /// empty. The remaining five strings are optional and vanish from the encoding while they stay
    /// "".
    /// </summary>
    private string _SecureCode = "";
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"SecureCode", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string SecureCode
    {
      get { return _SecureCode; }
      set { _SecureCode = value; }
    }
    private string _UserName = "";
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"UserName", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string UserName
    {
      get { return _UserName; }
      set { _UserName = value; }
    }
    /// <summary>
    /// Optional credential string, written only when it differs from "". The same applies to
    /// AccessToken, Mac and Nonce below.
    /// </summary>
    private string _Password = "";
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"Password", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string Password
    {
      get { return _Password; }
      set { _Password = value; }
    }
    private string _AccessToken = "";
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"AccessToken", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string AccessToken
    {
      get { return _AccessToken; }
      set { _AccessToken = value; }
    }
    private string _Mac = "";
    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"Mac", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string Mac
    {
      get { return _Mac; }
      set { _Mac = value; }
    }
    private string _Nonce = "";
    [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"Nonce", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string Nonce
    {
      get { return _Nonce; }
      set { _Nonce = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"ControllerRegisterResult")]
  public partial class ControllerRegisterResult : global::ProtoBuf.IExtensible
  { 
    /// <summary>
    /// Single required unsigned code answering a ControllerRegister. Because it is required, a
    /// result of 0 is still written.
    /// </summary>
    private uint _ResultCode;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"ResultCode", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint ResultCode
    {
      get { return _ResultCode; }
      set { _ResultCode = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"ControllerTransfer")]
  public partial class ControllerTransfer : global::ProtoBuf.IExtensible
  { 
    
    /// <summary>
    /// Transfer body. Encrypt is a required unsigned flag or mode value, Data is the optional
    /// payload, and EventId is optional with 0 as its default.
    /// </summary>
    private uint _Encrypt;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"Encrypt", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint Encrypt
    {
      get { return _Encrypt; }
      set { _Encrypt = value; }
    }
    /// <summary>
    /// Payload bytes. At null it equals the DefaultValue and is omitted, so a receiver cannot tell
    /// an unset payload from an absent one.
    /// </summary>
    private byte[] _Data = null;
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"Data", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public byte[] Data
    {
      get { return _Data; }
      set { _Data = value; }
    }
    /// <summary>
    /// Optional event number. A value of 0 is not encoded, so 0 is not distinguishable from absent
    /// on the receiving side.
    /// </summary>
    private uint _EventId = default(uint);
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"EventId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(uint))]
    public uint EventId
    {
      get { return _EventId; }
      set { _EventId = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"ControllerTransferAck")]
  public partial class ControllerTransferAck : global::ProtoBuf.IExtensible
  { 
    /// <summary>
    /// Acknowledgement body. ErrorCode is required and always written; TimeOutOfAckMessage is an
    /// optional string that is omitted while it stays "".
    /// </summary>
    private uint _ErrorCode;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"ErrorCode", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint ErrorCode
    {
      get { return _ErrorCode; }
      set { _ErrorCode = value; }
    }
    /// <summary>
    /// Optional text; "" is both the initializer and the DefaultValue, so an ack without this text
    /// is just the ErrorCode field.
    /// </summary>
    private string _TimeOutOfAckMessage = "";
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"TimeOutOfAckMessage", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string TimeOutOfAckMessage
    {
      get { return _TimeOutOfAckMessage; }
      set { _TimeOutOfAckMessage = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"PPTShellCSFileTransfer")]
  public partial class PPTShellCSFileTransfer : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// File-transfer wrapper: a required CommandId plus optional ProtoData bytes. The bytes are
    /// carried as an opaque length-prefixed field that protobuf-net does not interpret.
    /// </summary>
    private uint _CommandId;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"CommandId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint CommandId
    {
      get { return _CommandId; }
      set { _CommandId = value; }
    }
    /// <summary>
    /// Null by default and then omitted. Whatever encoded message is placed here is decoded by code
    /// that reads CommandId, not by this class.
    /// </summary>
    private byte[] _ProtoData = null;
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"ProtoData", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public byte[] ProtoData
    {
      get { return _ProtoData; }
      set { _ProtoData = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"PPTShellCSFileDownload")]
  public partial class PPTShellCSFileDownload : global::ProtoBuf.IExtensible
  { 
    /// <summary>
    /// Download description. RandomID, DentryID, FileSize, FileCrc, FileType and FileName are all
    /// required. Only FileID is optional, with 0 as its default.
    /// </summary>
    private string _RandomID;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"RandomID", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string RandomID
    {
      get { return _RandomID; }
      set { _RandomID = value; }
    }
    private string _DentryID;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"DentryID", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string DentryID
    {
      get { return _DentryID; }
      set { _DentryID = value; }
    }
    /// <summary>
    /// Unsigned 64-bit varint, so file sizes above 4 GiB fit. A size of 1,000,000 encodes in three
    /// bytes.
    /// </summary>
    private ulong _FileSize;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"FileSize", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong FileSize
    {
      get { return _FileSize; }
      set { _FileSize = value; }
    }
    /// <summary>
    /// 32-bit checksum carried as a varint. Large values near the top of the uint range take five
    /// bytes.
    /// </summary>
    private uint _FileCrc;
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"FileCrc", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint FileCrc
    {
      get { return _FileCrc; }
      set { _FileCrc = value; }
    }
    private uint _FileType;
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"FileType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint FileType
    {
      get { return _FileType; }
      set { _FileType = value; }
    }
    /// <summary>
    /// Required string with no initializer, so it is null on a new instance, the same as RandomID
    /// and DentryID.
    /// </summary>
    private string _FileName;
    [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name=@"FileName", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string FileName
    {
      get { return _FileName; }
      set { _FileName = value; }
    }
    /// <summary>
    /// Optional numeric id. At 0 it is left out, so receivers read 0 for both "no id" and "id 0".
    /// </summary>
    private uint _FileID = default(uint);
    [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name=@"FileID", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(uint))]
    public uint FileID
    {
      get { return _FileID; }
      set { _FileID = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"PPTShellCSFileUpload")]
  public partial class PPTShellCSFileUpload : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// Upload description with three required members (RandomID, ServerPath, FileType) and an
    /// optional FileID that defaults to 0.
    /// </summary>
    private string _RandomID;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"RandomID", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string RandomID
    {
      get { return _RandomID; }
      set { _RandomID = value; }
    }
    private string _ServerPath;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"ServerPath", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string ServerPath
    {
      get { return _ServerPath; }
      set { _ServerPath = value; }
    }
    private uint _FileType;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"FileType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint FileType
    {
      get { return _FileType; }
      set { _FileType = value; }
    }
    private uint _FileID = default(uint);
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"FileID", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(uint))]
    public uint FileID
    {
      get { return _FileID; }
      set { _FileID = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"PPTShellCSFileResult")]
  public partial class PPTShellCSFileResult : global::ProtoBuf.IExtensible
  { 
    /// <summary>
    /// Outcome of a file operation, pairing the RandomID that names the request with a required
    /// unsigned Result that is written even when 0.
    /// </summary>
    private string _RandomID;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"RandomID", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string RandomID
    {
      get { return _RandomID; }
      set { _RandomID = value; }
    }
    private uint _Result;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"Result", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint Result
    {
      get { return _Result; }
      set { _Result = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"PPTShellRegister")]
  public partial class PPTShellRegister : global::ProtoBuf.IExtensible
  { 
    /// <summary>
    /// Same wire layout as ControllerRegister (tags 1 to 6, the same names and flags), but stored
    /// in public fields. These fields have no initializers, so a new instance holds null in every
    /// field rather than the "" named by DefaultValue.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"SecureCode", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string SecureCode;
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"UserName", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string UserName;
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"Password", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string Password;
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"AccessToken", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string AccessToken;
    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"Mac", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string Mac;
    [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"Nonce", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string Nonce;
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"PPTShellRegisterResult")]
  public partial class PPTShellRegisterResult : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// Public field instead of a property. Protobuf-net serializes it the same way, and being
    /// required, a code of 0 is still written.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"ResultCode", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint ResultCode = default(uint);
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"PPTShellTransfer")]
  public partial class PPTShellTransfer : global::ProtoBuf.IExtensible
  { 
    /// <summary>
    /// Mirrors ControllerTransfer tag for tag: required Encrypt, optional payload under tag 2
    /// (named PPTShellData here), optional EventId under tag 3. Both encode identically.
    /// </summary>
    private uint _Encrypt;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"Encrypt", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint Encrypt
    {
      get { return _Encrypt; }
      set { _Encrypt = value; }
    }
    /// <summary>
    /// Null by default and then omitted from the encoding. A non-null array is written as a
    /// length-prefixed byte field.
    /// </summary>
    private byte[] _PPTShellData = null;
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"PPTShellData", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue(null)]
    public byte[] PPTShellData
    {
      get { return _PPTShellData; }
      set { _PPTShellData = value; }
    }
    private uint _EventId = default(uint);
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"EventId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(uint))]
    public uint EventId
    {
      get { return _EventId; }
      set { _EventId = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"PPTShellTransferAck")]
  public partial class PPTShellTransferAck : global::ProtoBuf.IExtensible
  { 
    /// <summary>
    /// Same layout as ControllerTransferAck: required ErrorCode at tag 1, optional
    /// TimeOutOfAckMessage at tag 2 that is skipped while "".
    /// </summary>
    private uint _ErrorCode;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"ErrorCode", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint ErrorCode
    {
      get { return _ErrorCode; }
      set { _ErrorCode = value; }
    }
    private string _TimeOutOfAckMessage = "";
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"TimeOutOfAckMessage", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string TimeOutOfAckMessage
    {
      get { return _TimeOutOfAckMessage; }
      set { _TimeOutOfAckMessage = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"PPTShellUnRegisterResult")]
  public partial class PPTShellUnRegisterResult : global::ProtoBuf.IExtensible
  { 
    /// <summary>
    /// Single required unsigned result code, always written, with the same shape as the other
    /// result messages.
    /// </summary>
    private uint _ResultCode;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"ResultCode", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint ResultCode
    {
      get { return _ResultCode; }
      set { _ResultCode = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  #endregion
#pragma warning restore 1591, 0612
}
