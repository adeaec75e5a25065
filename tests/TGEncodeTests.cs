/*
 * Checks that TGEncode changes a mixed Hangul and ASCII string and Decode restores it exactly.
 */
using GalroVo;
using Xunit;

public class TGEncodeTests
{
    [Fact]
    public void EncodeThenDecodeGivesTheSameUtf8Text()
    {
        string text = "1` 해운회사 Ocean Lines` 2031071509` user01` pw";

        string encoded = TGEncode.Encode(text);

        Assert.NotEqual(text, encoded);
        Assert.Equal(text, TGEncode.Decode(encoded));
    }
}
