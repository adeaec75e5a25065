using System;
using Xunit;

public class TGEncodeTests
{
    // The server stand-in links the same TGEncode.cs, so the type name is ambiguous here; the
    // client's copy is taken from the Game assembly.
    static readonly Type Codec = typeof(Global).Assembly.GetType("GalroVo.TGEncode");

    static string Call(string method, string text)
    {
        return (string)Codec.GetMethod(method).Invoke(null, new object[] { text });
    }

    [Fact]
    public void EncodeThenDecodeGivesTheSameUtf8Text()
    {
        string text = "1` 해운회사 Ocean Lines` 2031071509` user01` pw";

        string encoded = Call("Encode", text);

        Assert.NotEqual(text, encoded);
        Assert.Equal(text, Call("Decode", encoded));
    }
}
