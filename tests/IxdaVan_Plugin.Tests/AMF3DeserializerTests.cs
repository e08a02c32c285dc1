using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SOReader.Sol;
using SOReader.Sol.AMF;
using SOReader.Sol.AMF.DataType;
using SOReader.Sol.AMF.Exceptions;
using Xunit;

//printing shares SharedObject's static tab state
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxdaVan_Plugin.Tests
{
    public class AMF3DeserializerTests
    {
        //every value in the data, read as the example reads them
        internal static List<IAMFBase> Read(bool amf3, params byte[] data)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(data));
            IDeserializer deserializer = amf3 ? new AMF3Deserializer(reader) : new AMF0Deserializer(reader);
            List<IAMFBase> values = new List<IAMFBase>();
            while (reader.BaseStream.Position < reader.BaseStream.Length)
                values.Add(deserializer.ReadPacket());
            return values;
        }

        private static Dictionary<string, Object> Properties(IAMFBase value)
        {
            return (Dictionary<string, Object>)value.Source;
        }

        [Fact]
        public void DecodesTypedValues()
        {
            List<IAMFBase> values = Read(true,
                0x04, 0x05,
                0x05, 0x40, 0x0c, 0, 0, 0, 0, 0, 0,
                0x06, 0x05, (byte)'h', (byte)'i',
                0x03, 0x01,
                0x08, 0x01, 0, 0, 0, 0, 0, 0, 0, 0,
                0x0c, 0x05, 0x01, 0xff);

            Assert.Equal(new Object[] { 5, 3.5, "hi", true, null }, values.Take(5).Select(v => v.Source));
            Assert.Equal(new[] { AMFType.AMF3_INT, AMFType.AMF0_NUMBER, AMFType.AMF0_STRING, AMFType.AMF0_BOOLEAN, AMFType.AMF0_NULL, AMFType.AMF0_DATE, AMFType.AMF3_BYTEARRAY },
                values.Select(v => v.AmfType));
            //the epoch is midnight, shown in local time
            DateTime epoch = new DateTime(1970, 1, 1);
            Assert.Equal(epoch.Add(TimeZoneInfo.Local.GetUtcOffset(DateTime.UnixEpoch)), values[5].Source);
            Assert.Equal(new byte[] { 0x01, 0xff }, values[6].Source);
        }

        [Fact]
        public void DatesInSummerTimeUseTheOffsetOfTheirOwnDay()
        {
            //2020-07-01 12:00 UTC is 14:00 in Berlin, where the epoch is one hour from UTC
            string zone = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "Europe/Berlin");
            TimeZoneInfo.ClearCachedData();
            try
            {
                byte[] millis = BitConverter.GetBytes(1593604800000.0).Reverse().ToArray();
                DateTime expected = new DateTime(2020, 7, 1, 14, 0, 0);
                Assert.Equal(expected, Read(true, new byte[] { 0x08, 0x01 }.Concat(millis).ToArray())[0].Source);
                Assert.Equal(expected, Read(false, new byte[] { 0x0b }.Concat(millis).Concat(new byte[] { 0, 0 }).ToArray())[0].Source);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void PrintsNestedObjectWithReferenceToItself()
        {
            //{list: [1, <itself>], self: <itself>}
            IAMFBase value = Read(true,
                0x0a, 0x0b, 0x01,
                0x09, (byte)'l', (byte)'i', (byte)'s', (byte)'t', 0x09, 0x05, 0x01, 0x04, 0x01, 0x0a, 0x00,
                0x09, (byte)'s', (byte)'e', (byte)'l', (byte)'f', 0x0a, 0x00,
                0x01)[0];

            Assert.Equal("[object #1, class 'Object'] {\r\n" +
                "\tlist: [object #2, class 'Array'] [\r\n" +
                "0: 1,\r\n" +
                "1: [reference to object #1, class 'Object'],\r\n" +
                "\t],\r\n" +
                "\tself: [reference to object #1, class 'Object'],\r\n" +
                "}", value.ToString());
            Assert.Equal(0, SharedObject.CurrentTab);
        }

        [Theory]
        [InlineData(new byte[] { 0x7f }, 127)]
        [InlineData(new byte[] { 0x81, 0x00 }, 128)]
        [InlineData(new byte[] { 0x81, 0x80, 0x00 }, 16384)]
        [InlineData(new byte[] { 0xbf, 0xff, 0xff, 0xff }, 0x0fffffff)]
        [InlineData(new byte[] { 0xff, 0xff, 0xff, 0xff }, -1)]
        public void ReadsU29Integers(byte[] u29, int expected)
        {
            Assert.Equal(expected, Read(true, new byte[] { 0x04 }.Concat(u29).ToArray())[0].Source);
        }

        [Fact]
        public void ResolvesStringAndTraitReferences()
        {
            //a Point with sealed x and y, then a second one that reuses its traits and strings by reference
            List<IAMFBase> values = Read(true,
                0x0a, 0x23, 0x0b, (byte)'P', (byte)'o', (byte)'i', (byte)'n', (byte)'t', 0x03, (byte)'x', 0x03, (byte)'y', 0x04, 0x01, 0x04, 0x02,
                0x0a, 0x01, 0x06, 0x02, 0x06, 0x04,
                0x0a, 0x02);

            Assert.Equal("Point", values[1].Name);
            Assert.Equal(AMFType.AMF3_OBJECT, values[1].AmfType);
            Assert.Equal(new Object[] { 1, 2 }, Properties(values[0]).Values.Select(v => ((IAMFBase)v).Source));
            Assert.Equal(new Object[] { "x", "y" }, Properties(values[1]).Values.Select(v => ((IAMFBase)v).Source));
            Assert.Equal(new[] { "x", "y" }, Properties(values[1]).Keys);
            Assert.Equal("[reference to object #2, class 'Point']", values[2].ToString());
        }

        [Fact]
        public void ReadsAssociativeAndDenseArrayParts()
        {
            //an associative array with key 'k' and one dense item, then a dense array of two
            List<IAMFBase> values = Read(true,
                0x09, 0x03, 0x03, (byte)'k', 0x04, 0x07, 0x01, 0x04, 0x09,
                0x09, 0x05, 0x01, 0x02, 0x03);

            Assert.Equal("Mixed", values[0].Name);
            Assert.Equal(new[] { "k", "0" }, Properties(values[0]).Keys);
            Assert.Equal(new Object[] { 7, 9 }, Properties(values[0]).Values.Select(v => ((IAMFBase)v).Source));
            Assert.Equal(AMFType.AMF3_ARRAYLIST, values[1].AmfType);
            Assert.Equal(new[] { AMFType.AMF0_BOOLEAN, AMFType.AMF0_BOOLEAN }, ((ArrayList)values[1].Source).Cast<IAMFBase>().Select(v => v.AmfType));
        }

        [Fact]
        public void ReadsDynamicAndExternalizableObjects()
        {
            //an anonymous dynamic object {a: 1}, then an externalizable 'Ext' holding the int 2
            List<IAMFBase> values = Read(true,
                0x0a, 0x0b, 0x01, 0x03, (byte)'a', 0x04, 0x01, 0x01,
                0x0a, 0x07, 0x07, (byte)'E', (byte)'x', (byte)'t', 0x04, 0x02);

            Assert.Equal("Object", values[0].Name);
            Assert.Equal(1, ((IAMFBase)Properties(values[0])["a"]).Source);
            Assert.Equal("Ext", values[1].Name);
            Assert.Equal(2, ((IAMFBase)Properties(values[1])["source"]).Source);
        }

        [Theory]
        [InlineData(typeof(UnknownTagException), "Unrecognized tag type 13 at position 1", new byte[] { 0x0d })]
        [InlineData(typeof(IOException), "Unknown string reference 5 at position 2", new byte[] { 0x06, 0x0a })]
        [InlineData(typeof(IOException), "Unknown object reference 3 at position 2", new byte[] { 0x0a, 0x06 })]
        [InlineData(typeof(EndOfStreamException), "Length 100 exceeds the remaining data", new byte[] { 0x06, 0x81, 0x49, (byte)'a' })]
        public void RejectsMalformedData(Type exceptionType, string message, byte[] data)
        {
            //an unknown object reference shows when it is printed
            IOException e = Assert.ThrowsAny<IOException>(() => Read(true, data)[0].ToString());
            Assert.IsType(exceptionType, e);
            Assert.Equal(message, e.Message);
        }
    }
}
