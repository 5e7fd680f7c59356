using System;
using System.Linq;
using System.Reflection;
using Xunit;

/// <summary>The stand-in's message bodies against NetConnect's own generated code, for every message:
/// each reply it can write is read back by NetConnect's reader, each request NetConnect writes it
/// reads back field for field.</summary>
public class GameServerWireTests
{
    int mNext;

    /// <summary>A message with a different value in every field and two elements in every array.</summary>
    object Sample(Type type)
    {
        int n = ++mNext;
        if (type == typeof(int)) return n;
        if (type == typeof(uint)) return (uint)n;
        if (type == typeof(long)) return (long)n << 33;
        if (type == typeof(bool)) return n % 2 == 1;
        if (type == typeof(byte)) return (byte)n;
        if (type == typeof(float)) return n + 0.5f;
        if (type == typeof(double)) return n + 0.25;
        if (type == typeof(string)) return "s" + n;
        if (type == typeof(CDict)) return new CDict { { "k" + n, n } };
        if (type.IsArray)
        {
            var array = Array.CreateInstance(type.GetElementType(), 2);
            for (int i = 0; i < 2; i++)
                array.SetValue(Sample(type.GetElementType()), i);
            return array;
        }
        object obj = Wire.New(type);
        foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            f.SetValue(obj, Sample(f.FieldType));
        return obj;
    }

    [Fact]
    public void EveryReplyIsReadByNetConnectsReader()
    {
        Assert.Equal(116, Wire.TocTypes.Count());
        foreach (Type type in Wire.TocTypes)
            Wire.WriteToc((toc_base)Sample(type));
    }

    [Fact]
    public void EveryRequestIsReadAsNetConnectWritesIt()
    {
        Assert.Equal(95, Wire.TosTypes.Count());
        foreach (Type type in Wire.TosTypes)
        {
            var msg = (tos_base)Sample(type);
            byte[] body = Wire.WriteTos(msg);
            Assert.Equal(body, Wire.WriteTos(Wire.ReadTos(body)));
        }
    }

    [Fact]
    public void PacketsAreFramedAsNetConnectChecksThem()
    {
        byte[] body = Wire.WriteToc(new toc_login_get_name { name = "名字", sid = 7 });
        byte[] frame = Wire.Frame(body, 3);
        Assert.Equal(frame.Length, frame[0] | frame[1] << 8);
        Assert.NotEqual(body, frame.Skip(6).ToArray());
        Assert.Null(Wire.Unframe(frame.Skip(2).ToArray(), 4));
        Assert.Equal(body, Wire.Unframe(frame.Skip(2).ToArray(), 3));
    }
}
