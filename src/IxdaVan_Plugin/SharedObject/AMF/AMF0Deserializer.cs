using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using SOReader.Sol.AMF.DataType;
using SOReader.Sol.AMF.Exceptions;

namespace SOReader.Sol.AMF
{
    public class AMF0Deserializer : IDeserializer
    {
        //AMF0 specification types
        private const int AMF0_NUMBER           = 0x00;
        private const int AMF0_BOOLEAN          = 0x01;
        private const int AMF0_STRING           = 0x02;
        private const int AMF0_OBJECT           = 0x03;
        private const int AMF0_NULL             = 0x05;
        private const int AMF0_UNDEFINED        = 0x06;
        private const int AMF0_REFERENCE        = 0x07;
        private const int AMF0_ECMA_ARRAY       = 0x08;
        private const int AMF0_OBJECT_END       = 0x09;
        private const int AMF0_STRICT_ARRAY     = 0x0a;
        private const int AMF0_DATE             = 0x0b;
        private const int AMF0_LONG_STRING      = 0x0c;
        private const int AMF0_XML_DOCUMENT     = 0x0f;
        private const int AMF0_TYPED_OBJECT     = 0x10;

        protected BinaryReader reader;
        private List<IAMFBase> referenceableObjects;

        //Constructors
        public AMF0Deserializer(BinaryReader b_reader)
        {
            reader = b_reader;
            referenceableObjects = new List<IAMFBase>();
        }

        public BinaryReader Reader
        {
            get { return reader; }
        }

        public int CountObjectReferences
        {
            get { return referenceableObjects.Count; }
        }

        public void AddObjectReference(IAMFBase obj)
        {
            referenceableObjects.Add(obj);
        }

        public void InsertObjectReference(int index, IAMFBase obj)
        {
            referenceableObjects.Insert(index, obj);
        }

        public IAMFBase FindObjectReference(int reference)
        {
            if (reference < 0 || reference >= referenceableObjects.Count)
                throw new IOException("Unknown object reference " + reference + " at position " + reader.BaseStream.Position);
            return referenceableObjects[reference];
        }

        //AMF numbers are big-endian, BinaryReader reads little-endian
        protected double ReadDouble()
        {
            return BitConverter.Int64BitsToDouble(BinaryPrimitives.ReverseEndianness(reader.ReadInt64()));
        }

        protected AMF0Number ReadNumber()
        {
            return new AMF0Number(ReadDouble(), this);
        }

        private int ReadU16()
        {
            return BinaryPrimitives.ReverseEndianness(reader.ReadUInt16());
        }

        private int ReadU32()
        {
            return (int)BinaryPrimitives.ReverseEndianness(reader.ReadUInt32());
        }

        private string ReadUTF(int length)
        {
            return Encoding.UTF8.GetString(reader.ReadBytes(length));
        }

        public virtual IAMFBase ReadPacket()
        {
            uint packet = reader.ReadByte();
            IAMFBase retVal = null;

            switch (packet)
            {
                case AMF0_NUMBER:
                    retVal = ReadNumber();
                    break;
                case AMF0_BOOLEAN:
                    retVal = new AMF0Boolean(reader.ReadByte() != 0, this);
                    break;
                case AMF0_STRING:
                    retVal = new AMF0String(ReadUTF(ReadU16()), this);
                    break;
                case AMF0_LONG_STRING:
                    retVal = new AMF0String(ReadUTF(ReadU32()), this);
                    break;
                case AMF0_NULL:
                    retVal = new AMF0Null(this);
                    break;
                case AMF0_UNDEFINED:
                    retVal = new AMF0Undefined(this);
                    break;
                case AMF0_REFERENCE:
                    retVal = new AMF3Reference(ReadU16(), this);
                    retVal.AmfType = AMFType.AMF0_REFERENCE;
                    break;
                case AMF0_DATE:
                    retVal = ReadDate();
                    break;
                case AMF0_XML_DOCUMENT:
                    retVal = ReadXMLString();
                    break;

                //from here on we have data structures!
                case AMF0_OBJECT:
                    retVal = ReadObject();
                    break;
                case AMF0_ECMA_ARRAY:
                    retVal = ReadArray();
                    break;
                case AMF0_STRICT_ARRAY:
                    AMF3ArrayList list = new AMF3ArrayList(this);
                    list.AmfType = AMFType.AMF0_LIST;
                    AddObjectReference(list);
                    list.ObjectId = CountObjectReferences;

                    int count = ReadU32();
                    for (int i = 0; i < count; i++)
                        ((ArrayList)list.Source).Add(ReadPacket());
                    retVal = list;
                    break;
                case AMF0_TYPED_OBJECT:
                    AMF0String className = new AMF0String(ReadUTF(ReadU16()), this);
                    retVal = new AMFObjectWithClassInstance(new AMFClassDefinition(className, false, true, this), this);
                    retVal.AmfType = AMFType.AMF0_CLASS;
                    ReadProperties(retVal);
                    break;
                default:
                    throw new UnknownTagException("Unrecognized tag type " + packet + " at position " + reader.BaseStream.Position);
            }

            return retVal;
        }

        /**
         * Read the properties of an object or ECMA array: name and value pairs
         * up to an empty name followed by the object end marker.
         * The object is known before its contents, so that they can refer to it.
         * */
        private void ReadProperties(IAMFBase retVal)
        {
            AddObjectReference(retVal);
            retVal.ObjectId = CountObjectReferences;

            string name = ReadUTF(ReadU16());
            while (name.Length > 0)
            {
                ((Dictionary<string, Object>)retVal.Source)[name] = ReadPacket();
                name = ReadUTF(ReadU16());
            }

            if (reader.ReadByte() != AMF0_OBJECT_END)
                throw new IOException("Missing object end marker at position " + reader.BaseStream.Position);
        }

        internal virtual IAMFBase ReadObject()
        {
            AMFObjectInstance retVal = new AMFObjectInstance(this);
            ReadProperties(retVal);
            return retVal;
        }

        //ECMA array: the count is followed by the entries as named properties
        internal virtual IAMFBase ReadArray()
        {
            ReadU32();
            AMF0Array retVal = new AMF0Array(this);
            ReadProperties(retVal);
            return retVal;
        }

        internal virtual IAMFBase ReadDate()
        {
            double millis = ReadDouble();

            //the time zone that follows is ignored
            reader.ReadInt16();

            DateTime date = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            millis += TimeZoneInfo.Local.GetUtcOffset(DateTime.UnixEpoch.AddMilliseconds(millis)).TotalMilliseconds;
            date = date.Add(new TimeSpan((long)(millis * TimeSpan.TicksPerMillisecond)));

            return new AMF0Date(date, this);
        }

        internal virtual IAMFBase ReadXMLString()
        {
            return new AMF0XML(ReadUTF(ReadU32()), this);
        }
    }
}
