using QUABETO.ComLib.Security;
using QUABETO.ComLib.XML;
using Xunit;

namespace ComLibTests
{
    public class XmlTests
    {
        [Fact]
        public void ToXmlThenFromXmlKeepsVietnameseText()
        {
            Product item = new Product { ID = 3, NAME = "Chào Hà", PRICE = 12.5m, ACTIVE = true };
            Product back = DataParse<Product>.FromXml(DataParse<Product>.ToXml(item));
            Assert.Equal("Chào Hà", back.NAME);
            Assert.Equal(3, back.ID);
            Assert.Equal(12.5m, back.PRICE);
            Assert.True(back.ACTIVE);
        }

        [Fact]
        public void GenerateCheckSumSignsFunctionOtpAndDelta()
        {
            string xml = ParamUtil.GenerateCheckSum("GetOrders", "shop01", "s3cret", "12345678", "60");
            CheckSum sum = ParamUtil.GetCheckSum(xml);
            Assert.Equal("shop01", sum.accesscode);
            Assert.Equal("12345678", sum.otp);
            Assert.Equal(Cryptography.CalcHMACSHA1("GetOrders" + "12345678" + "60", "s3cret"), sum.signature);
        }
    }
}
