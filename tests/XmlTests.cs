/*
 * Tests DataParse's and ParamUtil's XML conversions and the HMAC-SHA1 signing they use. Covered
 * are model round trips, DataSet-style XML read into objects, lists and tables and written back,
 * and mapping from attributes and node texts. Parameter lists keep their types and operators.
 * Checksum and signed parameter blocks are checked by recomputing the signature in the test from
 * the function name, one-time value and delta.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QUABETO.ComLib.Mail;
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
            // The Vietnamese name checks that non-ASCII text survives both directions.
            Product item = new Product { ID = 3, NAME = "Chào Hà", PRICE = 12.5m, ACTIVE = true };
            Product back = DataParse<Product>.FromXml(DataParse<Product>.ToXml(item));
            Assert.Equal("Chào Hà", back.NAME);
            Assert.Equal(3, back.ID);
            Assert.Equal(12.5m, back.PRICE);
            Assert.True(back.ACTIVE);
        }

        [Fact]
        public void CalcHMACSHA1GivesTheKnownSignature()
        {
            // A fixed key and message pair; the expected text is the Base64 form of the digest.
            Assert.Equal("7/zfauXrL6LSdBbV8YTfnCWafHk=", Cryptography.CalcHMACSHA1("what do ya want for nothing?", "Jefe"));
        }

        [Fact]
        public void GenerateCheckSumSignsFunctionOtpAndDelta()
        {
            // The arguments are function, access code, key, one-time value and delta. The
            // signature is HMAC-SHA1 of function, one-time value and delta joined, keyed with the
            // key.
            string xml = ParamUtil.GenerateCheckSum("GetOrders", "shop01", "s3cret", "12345678", "60");
            CheckSum sum = ParamUtil.GetCheckSum(xml);
            Assert.Equal("shop01", sum.accesscode);
            Assert.Equal("12345678", sum.otp);
            Assert.Equal(Cryptography.CalcHMACSHA1("GetOrders" + "12345678" + "60", "s3cret"), sum.signature);

            // Each Table element becomes one CheckSum.
            List<CheckSum> sums = ParamUtil.GetCheckSumList("<NewDataSet><Table><otp>1</otp></Table><Table><otp>2</otp></Table></NewDataSet>");
            Assert.Equal(new[] { "1", "2" }, sums.Select(s => s.otp));
        }

        [Fact]
        public void GeneratedParamsReadBack()
        {
            // The angle brackets in the value test that it is escaped and read back unchanged.
            ParamItemList items = new ParamItemList(new ParamItem("CODE", "A<1>"));
            items.Add(new ParamItem("QTY", "5", "System.Int32", ">"));
            ParamItemList back = ParamUtil.ParseXmlParams(ParamUtil.GenerateXmlParams(items));
            Assert.Equal("A<1>", back[0].ParamValue);
            // A parameter created without a type reads back as System.String.
            Assert.Equal("System.String", back[0].ParamType);
            Assert.Equal(">", back[1].ParamOperator);
            Assert.Equal("", ParamUtil.GenerateXmlParams(null));

            // Given three names and two values, only the two values come back.
            Assert.Equal(new[] { "x", "y" }, ParamUtil.GetParamsFromXml(ParamUtil.GenerateXmlParams(new[] { "a", "b", "c" }, new[] { "x", "y" })));

            // The XPath picks the elements whose attributes are read, and the XML parser turns
            // '&gt;=' into '>='.
            ParamItemList attrs = ParamUtil.ParseXmlParamsAttr("<Params><ParamItem ParamName=\"QTY\" ParamValue=\"5\" ParamOperator=\"&gt;=\" /></Params>", "//ParamItem");
            Assert.Equal("QTY", attrs[0].ParamName);
            Assert.Equal(">=", attrs[0].ParamOperator);
            // Unlike the element form, a type not given as an attribute stays null.
            Assert.Null(attrs[0].ParamType);
        }

        [Fact]
        public void SignedParamsCarryAccessCodeOtvAndSignature()
        {
            // Without access code, key and delta, the call takes them from configuration. The loop
            // checks that both forms give the same parameters and a signature recomputed the same
            // way.
            ParamItemList fromConfig = ParamUtil.ParseXmlParams(ParamUtil.GenerateXmlParams(new ParamItemList(new ParamItem("ID", "9")), "GetOrder"));
            ParamItemList given = ParamUtil.ParseXmlParams(ParamUtil.GenerateXmlParams(new ParamItemList(new ParamItem("ID", "9")), "GetOrder", "shop01", "s3cret", "60"));
            foreach (ParamItemList signed in new[] { fromConfig, given })
            {
                // The signing parameters come first, ahead of the caller's own.
                Assert.Equal(new[] { "accesscode", "otv", "signature", "ID" }, signed.Select(p => p.ParamName));
                Assert.Equal("shop01", signed[0].ParamValue);
                // The one-time value is 8 characters long, and the signature below is recomputed
                // from the value that came back.
                Assert.Equal(8, signed[1].ParamValue.Length);
                Assert.Equal(Cryptography.CalcHMACSHA1("GetOrder" + signed[1].ParamValue + "60", "s3cret"), signed[2].ParamValue);
            }
            // A null list still yields the three signing parameters.
            Assert.Equal(new[] { "accesscode", "otv", "signature" }, ParamUtil.ParseXmlParams(ParamUtil.GenerateXmlParams(null, "GetOrder", "shop01", "s3cret", "60")).Select(p => p.ParamName));
        }

        [Fact]
        public void ModelParamsLeaveOutEmptyValuesAndZeroId()
        {
            // ID 0 and an empty NAME are left out, and PRICE is written inside CDATA.
            string xml = ParamUtil<Product>.GenerateXmlParams(new Product { ID = 0, NAME = "", PRICE = 9m });
            Assert.DoesNotContain("<ID>", xml);
            Assert.DoesNotContain("<NAME>", xml);
            Assert.Contains("<PRICE><![CDATA[9]]></PRICE>", xml);
            // A nonzero ID is kept.
            Assert.Contains("<ID><![CDATA[4]]></ID>", ParamUtil<Product>.GenerateXmlParams(new Product { ID = 4 }));
        }

        [Fact]
        public void MapsModelsFromAndToDataSetXml()
        {
            const string xml = "<NewDataSet><Table><ID>7</ID><NAME>Bút</NAME><PRICE>1.5</PRICE><ACTIVE>true</ACTIVE><CREATE_DATE>2026-12-10</CREATE_DATE></Table>"
                + "<Table><ID>8</ID><NAME>Vở</NAME></Table></NewDataSet>";
            // FromDataSetXml maps a single object, and with two rows it returns the last one.
            Product last = DataParse<Product>.FromDataSetXml(xml);
            Assert.Equal(8, last.ID);
            List<Product> all = DataParse<Product>.FromDataSetXml2List(xml);
            Assert.Equal(1.5m, all[0].PRICE);
            Assert.True(all[0].ACTIVE);
            // The date text in CREATE_DATE is parsed into a DateTime.
            Assert.Equal(new DateTime(2026, 12, 10), all[0].CREATE_DATE);
            Assert.Equal("Vở", all[1].NAME);

            // Writing the list out and reading it again keeps the names in order.
            string listXml = DataParse<Product>.FromList2DatasetXml(all);
            Assert.Equal(new[] { "Bút", "Vở" }, DataParse<Product>.FromDataSetXml2List(listXml).Select(p => p.NAME));
            // An empty list gives an empty string.
            Assert.Equal("", DataParse<Product>.FromList2DatasetXml(new List<Product>()));

            Assert.Equal("Vở", DataParse<Product>.FromDataSetXml2DataTable(xml).Rows[1]["NAME"]);
            // XML with no rows gives null, not an empty table.
            Assert.Null(DataParse<Product>.FromDataSetXml2DataTable("<NewDataSet />"));

            DataTable table = DataParse<Product>.ToDataTable(all);
            Assert.Equal(2, table.Rows.Count);
            Assert.Equal("Vở", table.Rows[1]["NAME"]);
            // A single object survives the trip to a DataSet and back with its ID.
            Assert.Equal(7, DataParse<Product>.FromDataSet2List(DataParse<Product>.ToDataSet(all[0]))[0].ID);
        }

        [Fact]
        public void MapsAttributesAndNodeTexts()
        {
            const string xml = "<Mails><Mail LANGUAGE=\"vi\" SUBJECT=\"Chào\" /><Mail LANGUAGE=\"en\" SUBJECT=\"Hello\" /></Mails>";
            // The XPath picks the elements, and each attribute fills the property of the same
            // name.
            List<EMAIL_TEMPLATE> templates = DataParse<EMAIL_TEMPLATE>.FromXmlAttr2List(xml, "//Mail");
            Assert.Equal(new[] { "Chào", "Hello" }, templates.Select(t => t.SUBJECT));
            // An empty XPath gives null.
            Assert.Null(DataParse<EMAIL_TEMPLATE>.FromXmlAttr2List(xml, ""));
            // Attribute text is converted to the int, decimal and bool property types.
            Product pen = DataParse<Product>.FromXmlAttr2List("<r><p ID=\"7\" NAME=\"Bút\" PRICE=\"1.5\" ACTIVE=\"true\" /></r>", "//p")[0];
            Assert.Equal(7, pen.ID);
            Assert.Equal(1.5m, pen.PRICE);
            Assert.True(pen.ACTIVE);
            // Returns the text of each matched node, in document order.
            Assert.Equal(new[] { "1", "2" }, DataParse<Product>.FromXml2Array("<r><v>1</v><v>2</v></r>", "//v"));
        }
    }
}
