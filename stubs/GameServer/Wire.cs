// Stands in for the game server: its side of NetConnect's wire format. Packets are framed, masked
// and checksummed by NetConnect's own MaskBuf and Adler32; message bodies are NetConnect's
// generated field order mirrored (a toc_ message is written in the order its Read_ code reads it,
// a tos_ message read in the order its Write_ code writes it), and every body is checked against
// NetConnect's own Read_ or Write_ code before it is sent or handled.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Thrift.Protocol;

static class Wire
{
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Static;

    static readonly Dictionary<int, Func<BinaryReader, toc_base>> Readers =
        (Dictionary<int, Func<BinaryReader, toc_base>>)typeof(NetConnect).GetField("msReader", Private).GetValue(null);
    static readonly Dictionary<Type, Action<tos_base, BinaryWriter>> Writers =
        (Dictionary<Type, Action<tos_base, BinaryWriter>>)typeof(NetConnect).GetField("msWriter", Private).GetValue(null);
    static readonly Action<byte[], uint, int, int> MaskBuf = (Action<byte[], uint, int, int>)Delegate.CreateDelegate(
        typeof(Action<byte[], uint, int, int>), typeof(NetConnect).GetMethod("MaskBuf", Private));
    static readonly Func<byte[], int, int, uint> Adler32 = (Func<byte[], int, int, uint>)Delegate.CreateDelegate(
        typeof(Func<byte[], int, int, uint>), typeof(NetConnect).GetMethod("Adler32", Private));

    /// <summary>Each toc_ type's id, from the reader registered under it (Read_toc_x reads toc_x).</summary>
    static readonly Dictionary<Type, int> TocIds = Readers.ToDictionary(
        kv => typeof(NetConnect).Assembly.GetType(kv.Value.Method.Name.Substring("Read_".Length)), kv => kv.Key);
    /// <summary>Each tos_ id, as the first word its writer writes.</summary>
    static readonly Dictionary<int, Type> TosById = Writers.Keys.ToDictionary(t => BitConverter.ToInt32(WriteTos((tos_base)Blank(t)), 0));

    public static IEnumerable<Type> TocTypes => TocIds.Keys;
    public static IEnumerable<Type> TosTypes => TosById.Values;

    // ---- packets: [ushort length][uint adler32][body masked with adler32 + packet id] ----

    public static byte[] Frame(byte[] body, uint packetId)
    {
        var frame = new byte[body.Length + 6];
        Array.Copy(body, 0, frame, 6, body.Length);
        uint crc = Adler32(frame, 6, frame.Length);
        MaskBuf(frame, crc + packetId, 6, frame.Length);
        frame[0] = (byte)frame.Length;
        frame[1] = (byte)(frame.Length >> 8);
        BitConverter.GetBytes(crc).CopyTo(frame, 2);
        return frame;
    }

    /// <summary>The body of a received packet (without its length word), or null when the checksum fails.</summary>
    public static byte[] Unframe(byte[] packet, uint packetId)
    {
        uint crc = BitConverter.ToUInt32(packet, 0);
        MaskBuf(packet, crc + packetId, 4, packet.Length);
        if (Adler32(packet, 4, packet.Length) != crc)
            return null;
        var body = new byte[packet.Length - 4];
        Array.Copy(packet, 4, body, 0, body.Length);
        return body;
    }

    // ---- message bodies ----

    /// <summary>A reply's body: its id, then its fields. NetConnect's own reader must read exactly
    /// these bytes (its position check) and what it read must write back to the same bytes.</summary>
    public static byte[] WriteToc(toc_base msg)
    {
        int id = TocIds[msg.GetType()];
        byte[] body = WriteFields(id, msg);
        var br = new BinaryReader(new MemoryStream(body));
        br.ReadInt32();
        toc_base back = Readers[id](br);
        if (br.BaseStream.Position != body.Length || !WriteFields(id, back).SequenceEqual(body))
            throw new InvalidDataException("NetConnect's reader does not read " + msg.GetType().Name + " as written");
        return body;
    }

    /// <summary>A request from its body; NetConnect's own writer must give the same bytes back.</summary>
    public static tos_base ReadTos(byte[] body)
    {
        var br = new BinaryReader(new MemoryStream(body));
        Type type;
        if (!TosById.TryGetValue(br.ReadInt32(), out type))
            throw new InvalidDataException("unknown message id " + BitConverter.ToInt32(body, 0));
        var msg = (tos_base)Read(br, type);
        if (br.BaseStream.Position != body.Length || !WriteTos(msg).SequenceEqual(body))
            throw new InvalidDataException(type.Name + " is not read as NetConnect writes it");
        return msg;
    }

    public static byte[] WriteTos(tos_base msg)
    {
        var ms = new MemoryStream();
        Writers[msg.GetType()](msg, new BinaryWriter(ms));
        return ms.ToArray();
    }

    static byte[] WriteFields(int id, object msg)
    {
        var ms = new MemoryStream();
        var bw = new BinaryWriter(ms);
        bw.Write(id);
        Write(bw, msg.GetType(), msg);
        return ms.ToArray();
    }

    /// <summary>The fields in the generated order: a class's own fields as declared, then its base's
    /// (so a message's sid comes last).</summary>
    static IEnumerable<FieldInfo> Fields(Type type)
    {
        for (Type t = type; t != typeof(object); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).OrderBy(f => f.MetadataToken))
                yield return f;
    }

    /// <summary>A value with every nested object and array present (NetConnect's writer asserts them).</summary>
    public static object Blank(Type type)
    {
        if (type == typeof(string)) return "";
        if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
        if (type.IsValueType || type == typeof(CDict)) return type == typeof(CDict) ? new CDict() : Activator.CreateInstance(type);
        object obj = New(type);
        foreach (FieldInfo f in Fields(type))
            f.SetValue(obj, Blank(f.FieldType));
        return obj;
    }

    /// <summary>An instance to fill field by field (SettleData has only a constructor with values).</summary>
    public static object New(Type type) =>
        type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : FormatterServices.GetUninitializedObject(type);

    static void Write(BinaryWriter bw, Type type, object value)
    {
        if (type == typeof(int)) bw.Write((int)value);
        else if (type == typeof(uint)) bw.Write((uint)value);
        else if (type == typeof(long)) bw.Write((long)value);
        else if (type == typeof(bool)) bw.Write((bool)value);
        else if (type == typeof(byte)) bw.Write((byte)value);
        else if (type == typeof(float)) bw.Write((float)value);
        else if (type == typeof(double)) bw.Write((double)value);
        else if (type == typeof(string)) bw.Write((string)value ?? "");
        else if (type == typeof(CDict)) bw.Write(CJsonHelper.Save(value));
        else if (type.IsArray)
        {
            var array = (Array)value ?? Array.CreateInstance(type.GetElementType(), 0);
            bw.Write((ushort)array.Length);
            foreach (object element in array)
                Write(bw, type.GetElementType(), element);
        }
        else if (type.IsClass && !type.IsAbstract)
        {
            value = value ?? Blank(type);
            foreach (FieldInfo f in Fields(type))
                Write(bw, f.FieldType, f.GetValue(value));
        }
        else
            throw new NotSupportedException("no wire form for " + type);
    }

    static object Read(BinaryReader br, Type type)
    {
        if (type == typeof(int)) return br.ReadInt32();
        if (type == typeof(uint)) return br.ReadUInt32();
        if (type == typeof(long)) return br.ReadInt64();
        if (type == typeof(bool)) return br.ReadBoolean();
        if (type == typeof(byte)) return br.ReadByte();
        if (type == typeof(float)) return br.ReadSingle();
        if (type == typeof(double)) return br.ReadDouble();
        if (type == typeof(string)) return br.ReadString();
        if (type == typeof(CDict)) return CJsonHelper.Load(br.ReadString()) as CDict;
        if (type.IsArray)
        {
            var array = Array.CreateInstance(type.GetElementType(), br.ReadUInt16());
            for (int i = 0; i < array.Length; i++)
                array.SetValue(Read(br, type.GetElementType()), i);
            return array;
        }
        if (type.IsClass && !type.IsAbstract)
        {
            object obj = New(type);
            foreach (FieldInfo f in Fields(type))
                f.SetValue(obj, Read(br, f.FieldType));
            return obj;
        }
        throw new NotSupportedException("no wire form for " + type);
    }
}
