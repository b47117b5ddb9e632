/*
 * Checks GenBarcode. For EAN-13 it joins 400, 63813 and 3393 and adds the check digit 1, since the
 * weighted sum is 89. Interleaved 2 of 5 appends one more digit and 42 padded to five digits.
 */
using QUABETO.ComLib.Barcode;
using Xunit;

namespace ComLibTests
{
    public class BarcodeTests
    {
        [Fact]
        public void GenBarcodeMakesEan13AndInterleaved2of5()
        {
            Assert.Equal("4006381333931", BarcodUtil.GenBarcode("400", "63813", "3393", "", TYPE.EAN13));
            Assert.Equal("4006381333931" + "4" + "00042",
                BarcodUtil.GenBarcode("400", "63813", "3393", "42", TYPE.Interleaved2of5));
        }
    }
}
