using System;

namespace SOReader.Sol.AMF.DataType
{
    public class AMF3ByteArray : AMFBase
    {
        public AMF3ByteArray(byte[] source, IDeserializer p): base(source, p)
        {
            Name = "ByteArray";
            amftype = AMFType.AMF3_BYTEARRAY;
        }

        public override string ToString()
        {
            return "[object #" + ObjectId + ", class '" + Name + "'] {" + BitConverter.ToString((byte[])Source).Replace('-', ' ') + "}";
        }
    }
}
