using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using SOReader.Sol.AMF;
using SOReader.Sol.AMF.DataType;
using SOReader.Sol.AMF.Exceptions;
using System.Collections;

namespace SOReader.Sol.AMF
{
    /// <summary>
    /// Reads AMF3 values. Strings and class definitions have their own reference tables here, while
    /// objects, arrays, dates, byte arrays and XML are registered through AddObjectReference.
    /// </summary>
    public class  AMF3Deserializer:AMF0Deserializer
    {
        
        //AMF3 specification types
    	private const int AMF3_STRING           = 0x06;
    	private const int AMF3_INTEGER          = 0x04;
    	private const int AMF3_NUMBER           = 0x05;
        private const int AMF3_XML_STRING       = 0x0b;
    	private const int AMF3_FALSE            = 0x02;
    	private const int AMF3_TRUE             = 0x03;
    	private const int AMF3_DATE             = 0x08;
    	private const int AMF3_UNDEFINED        = 0x00;
	    private const int AMF3_NULL             = 0x01;
	    private const int AMF3_BYTE_ARRAY       = 0x0c;
        private const int AMF3_ARRAY            = 0x09;
        private const int AMF3_OBJECT           = 0x0a;
        private const int AMF3_XML              = 0x07;
   	 



        /// <summary>
        /// A string's reference number is its index in this list, so entries must be added in the
        /// order the strings are read.
        /// </summary>
        private List<AMF0String> referenceableStrings;
        private List<AMFClassDefinition> classDefinitions;

        //Constructors
        public AMF3Deserializer(BinaryReader b_reader):
            base(b_reader)
        {
            referenceableStrings = new List<AMF0String>();
            classDefinitions = new List<AMFClassDefinition>();
        }

        private void AddStringReference(AMF0String element)
        {
            this.referenceableStrings.Add(element);
        }

        /// <summary>
        /// An index outside the table throws IOException, which reports the stream position instead
        /// of a list index error.
        /// </summary>
        internal AMF0String FindStringReference(int reference)
        {
            if (reference < 0 || reference >= referenceableStrings.Count)
                throw new IOException("Unknown string reference " + reference + " at position " + reader.BaseStream.Position);
            return referenceableStrings[reference];
        }

        /// <summary>
        /// Rejects negative lengths before a buffer of that size is allocated. On seekable streams
        /// it also rejects lengths longer than the bytes left; non-seekable streams get only the
        /// negative check.
        /// </summary>
        private int CheckLength(int length)
        {
            Stream stream = reader.BaseStream;
            if (length < 0 || (stream.CanSeek && length > stream.Length - stream.Position))
                throw new EndOfStreamException("Length " + length + " exceeds the remaining data");
            return length;
        }

        public AMF0String ReadString(bool addToReferenceTable)
        {
            //first read the length and check if it's a reference            
            int StringLength = ReadInteger(reader);
            // Low bit set means an inline string whose byte length is in the remaining bits. Low
            // bit clear means those bits index the string table. Example: header 0x0B is inline
            // with length 5, and header 0x04 is reference 2.
            bool isReference = (StringLength & 1) == 0;

            if (!isReference)
            {
                //not a reference string
                //remove the reference bit
                int realLength = CheckLength(StringLength >> 1);

                //then read the string
                byte[] toReadCharacters = new byte[realLength];
                reader.Read(toReadCharacters, 0, realLength);

                //Create a new string
                AMF0String retVal = new AMF0String(toReadCharacters, this);

                //empty strings are never added to the reference table
                if (((String)retVal.Source).Length > 0)
                {
                    if (addToReferenceTable)
                    {
                        AddStringReference(retVal);
                    }
                }
                return retVal;

            }
            else
            {
                int reference = StringLength >> 1;
                return FindStringReference(reference);
            }
        }

        public override IAMFBase ReadPacket()
        {
            // The first byte is the type marker, and its value picks the reader below.
            uint packet = reader.ReadByte();
            IAMFBase retVal = null;

            switch (packet)
            {      

                case AMF3_STRING:
                    //string actually
                    retVal = ReadString(true); 
                    break;

                case AMF3_INTEGER:
                    retVal = new AMF3Int(ReadInteger(reader), this);
                    break;

                case AMF3_NUMBER:
                    retVal = ReadNumber();
                    break;
                case AMF3_XML_STRING:
                    retVal = ReadXMLString();
                    break;
                case AMF3_FALSE:
                    //boolean false
                    retVal = new AMF0Boolean(false, this);
                    break;

                case AMF3_TRUE:
                    retVal = new AMF0Boolean(true, this);
                    break;

                case AMF3_DATE:
                    retVal = this.ReadDate();
                    break;

                case AMF3_UNDEFINED:
                    retVal = new AMF0Undefined(this);
                    break;

                case AMF3_NULL:
                    retVal = new AMF0Null(this);
                    break;

                case AMF3_BYTE_ARRAY:
                    retVal = ReadByteArray();
                    break;

                //from here on we have data structures!
                case AMF3_ARRAY:
                    retVal = ReadArray();
                    break;

                case AMF3_OBJECT:
                    retVal = ReadObject();
                    break;
                case AMF3_XML:
                    retVal = ReadXMLDomString();
                    break;
                default:
                    throw new UnknownTagException("Unrecognized tag type " + packet + " at position " + reader.BaseStream.Position);

            }


            return retVal;
        }

        /// <summary>
        /// Reads a U29 integer. Up to three bytes add 7 low bits each while their high bit is set,
        /// and a fourth byte adds all 8 bits. Example: bytes 0x81 0x00 give (1 &lt;&lt; 7) | 0 =
        /// 128.
        /// </summary>
        internal static int ReadInteger(BinaryReader r)
        {
            int n = 0;
            long b = r.ReadByte();
            long result = 0;

            while ((b & 0x80)!= 0 && n < 3)
            { 
                result <<= 7; 
                result |= (b & 0x7f); 
                b = r.ReadByte(); 
                ++n; 
            } 


            // With fewer than four bytes, the last byte has its high bit clear, so its 7 bits are
            // appended whole.
            if (n < 3) 
            {
                result <<= 7;
                result |= b;
            } 
            else 
            {
                // Four bytes give 29 bits, and bit 28 is the sign, extended into the top three
                // bits. Example: 0xFF 0xFF 0xFF 0xFF gives 0x1FFFFFFF, which becomes -1.
                result <<= 8;
                result |= b;

                //Handle sign bit
                if ((result & 0x10000000)!=0)
                    result |=0xE0000000;
            } 
            return (int)result;
        }

        /* *
         * The AMF specification doesn't really offer enough information to distinguish a reference Object, Traits,
         * an Object reference and an Object with Traits.
         * */
        internal override IAMFBase ReadObject()
        {
            // Header bits, low first. Bit 0 clear means an object reference. Otherwise, bit 1
            // clear means the bits above index a known class definition. Otherwise bit 2 marks
            // externalizable, bit 3 marks dynamic, and the rest give the sealed member count.
            int identifier = ReadInteger(reader);
            bool isReference = (identifier & 1) == 0;

            //This is a reference - Can be either Object, Traits or Object reference
            if (isReference)
            {
                // The reference is returned unresolved, as an index into the object table.
                return new AMF3Reference(identifier >> 1, this);
            }
            else
            {
                //next the parser checks if it has a class defintion reference (class-def-ref)
                AMFClassDefinition classDefinition = null;

                //if it doesn't have a class defintion ref, find out what kind of class
                //definition it used
                int classDefinitionReference = (identifier >> 1);
                bool hasClassDefinitionReference = (classDefinitionReference & 1) == 0;

                //a class definition reference points to a known class definition;
                //otherwise the definition is read and added to the known class definitions
                if (hasClassDefinitionReference)
                {
                    //save the reference number
                    int classReference = classDefinitionReference >> 1;
                    // A class definition index must point to a definition already read from this
                    // stream.
                    if (classReference < 0 || classReference >= classDefinitions.Count)
                        throw new IOException("Unknown class definition reference " + classReference + " at position " + reader.BaseStream.Position);
                    classDefinition = classDefinitions[classReference];
                }
                else
                {
                    // The class name and all member names are read before any values. The
                    // definition joins the table before this object's values are read, so
                    // definitions inside nested values get later indexes.
                    IAMFBase name = ReadString(true);
                    bool externalizable = (classDefinitionReference & 2) != 0;
                    bool dynamic = (classDefinitionReference & 4) != 0;
                    int memberCount = classDefinitionReference >> 3;

                    classDefinition = new AMFClassDefinition(name, externalizable, dynamic, this);

                    for (int i = 0; i < memberCount; i++)
                    {
                        string memberName = (string)ReadString(true).Source;
                        classDefinition.AddProperty(memberName);
                    }

                    //Add the class definition to the list
                    classDefinitions.Add(classDefinition);
                }



                AMFObjectInstance retVal;
                if (classDefinition != null)
                {
                    retVal = new AMFObjectWithClassInstance(classDefinition, this);
                }
                else
                {
                    retVal = new AMFObjectInstance(this);
                }

                // The object is registered before its members are read, so nested objects get
                // higher indexes and a reference back to this object points at its slot. ObjectId
                // is the count after the add, which is the table index plus one.
                AddObjectReference(retVal);
                retVal.ObjectId = CountObjectReferences;


                // An externalizable object's body is read as a single value and stored under
                // "source".
                if (classDefinition.IsExternalizable)
                {
                    retVal.Put("source", ReadPacket());
                }
                else
                {
                    // Sealed members come first, in definition order.
                    for (int i = 0; i < classDefinition.MemberCount; i++)
                    {
                        retVal.Put(classDefinition.GetProperty(i), ReadPacket());
                    }

                    // Dynamic members follow as name and value pairs, ending at an empty name.
                    if (classDefinition.IsDynamic)
                    {
                        string  name = (string)ReadString(true).Source;

                        while (name.Length > 0)
                        {
                            retVal.Put(name, ReadPacket());
                            name = (string)ReadString(true).Source;
                        }
                    }
                }
                return retVal;
            }
        }


        /**
         * Read Array
         */
        internal override IAMFBase ReadArray()
        {
            // Low bit clear means an object table reference. Otherwise the remaining bits give the
            // number of dense elements.
            int identifier = ReadInteger(reader);
            bool isReference = (identifier & 1) == 0;


            //Is this a reference or not?
            if (isReference)
            {
                int reference = identifier >> 1;
                return new AMF3Reference(reference, this);
            }
            else
            {

                //next find out if this is a hash or an array
                //this applies only when it's not a reference
                int arraySize = CheckLength(identifier >> 1);
                //If it's an array, the hash is empty string!

                //the hash name is an AMF String so it should be a length and a string
                string hashName = (string)ReadString(true).Source;

                //if this has a hash name, construct it as a hash!!
                if (hashName.Length > 0)
                {
                    //create a hashed array
                    AMF0Array retVal = new AMF0Array(arraySize, this);

                    //add this hash to the list of objects we known about
                    AddObjectReference(retVal);

                    retVal.ObjectId = CountObjectReferences;

                    // Named entries come before the dense ones, which are keyed "0", "1" and so
                    // on. A repeated name, or a name such as "0" that equals a dense index, makes
                    // Dictionary.Add throw.
                    while (hashName.Length > 0)
                    {
                        ((Dictionary<string, Object>)retVal.Source).Add(hashName, ReadPacket());

                        hashName = (string)ReadString(true).Source;

                    }


                    //Read the array data
                    for (int i = 0; i < arraySize; i++)
                        ((Dictionary<string, Object>)retVal.Source).Add("" + i, ReadPacket());

                    return retVal;
                }
                else
                {
                    //it's an array
                    AMF3ArrayList retVal = new AMF3ArrayList(arraySize, this);

                    //Add this to the list of Objects we know about
                    AddObjectReference(retVal);

                    retVal.ObjectId = CountObjectReferences;

                    // A dense-only array keeps element order in an ArrayList.
                    for (int i = 0; i < arraySize; i++)
                    {
                        ((ArrayList)retVal.Source).Add(ReadPacket());
                    }
                    return retVal;

                }
            }



        }

        /**
         * Read Byte Array
         * */
        internal IAMFBase ReadByteArray()
        {
            // Low bit clear means a reference. Otherwise the remaining bits give the byte count.
            int identifier = ReadInteger(reader);
            bool isReference = (identifier & 1) == 0;

            //This might be a byte array
            if (isReference)
            {
                int referenceNumber = identifier >> 1;
                return new AMF3Reference(referenceNumber, this);
            }
            else
            {
                int realLength = CheckLength(identifier >> 1);
                byte[] byteArray = new byte[realLength];

                reader.Read(byteArray, 0, realLength);

                AMF3ByteArray retVal = new AMF3ByteArray(byteArray, this);

                AddObjectReference(retVal);

                retVal.ObjectId = CountObjectReferences;

                return retVal;
            }
        }

        /**
         * Read Date
         * */
        internal override IAMFBase ReadDate()
        {
            // Low bit set means an inline date, followed by an 8-byte double of milliseconds since
            // 1970. The header's remaining bits are not used.
            int identifier = ReadInteger(reader);
            bool isReference = (identifier & 1) == 0;

            //Are we dealing with a reference?
            if (!isReference)
            {
                //this is not a reference - get the acutal time stamp
                double millis = this.ReadDouble();

                DateTime date = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                // Moves the UTC milliseconds by the local offset at that instant, so the DateTime
                // shows local wall time. Example: in a zone at +2 hours, 0 ms becomes 1970-01-01
                // 02:00.
                millis += TimeZoneInfo.Local.GetUtcOffset(DateTime.UnixEpoch.AddMilliseconds(millis)).TotalMilliseconds;
                date = date.Add(new TimeSpan((long)(millis * TimeSpan.TicksPerMillisecond)));

                AMF0Date retVal = new AMF0Date(date, this);

                //add this date to the list of known Objects.
                AddObjectReference(retVal);

                retVal.ObjectId = CountObjectReferences;

                return retVal;
            }
            else
            {
                //back-reference stored in U29
                int reference = identifier >> 1;
                return new AMF3Reference(reference, this);
            }
        }

        /**
         * Read XML string
         * */
        internal override IAMFBase ReadXMLString()
        {
            // The U29 header is still read so the length can be taken from it, and reference
            // headers are rejected.
            int identifier = ReadInteger(reader);
            bool isReference = (identifier & 1) == 0;

            //Are we dealing with a reference?
            if (isReference)
            {
                //XML String is never a reference
                throw new System.IO.IOException("XML String is never a reference");
            }
            else
            {
                //if this is not a reference, read the next 29 bits of U29 for the string length!
                int xmlLength = CheckLength(identifier >> 1);

                //read the string
                byte[] bytes = new byte[xmlLength];
                reader.Read(bytes, 0, xmlLength);

                String xmlStr = Encoding.UTF8.GetString(bytes);
                AMF3XML xml = new AMF3XML(xmlStr, this);

                //Add this XML to the list of known Objects - it doesn't really matter for the cache table
                AddObjectReference(xml);

                return xml;
            }
        }


        /**
         * Read XML document string
         * A second XML type besides the XML string; some files can't be parsed without it.
         * */
        internal virtual IAMFBase ReadXMLDomString()
        {
            // Marker 0x07 accepts a reference header and returns an object table reference, which
            // 0x0b rejects.
            int identifier = ReadInteger(reader);
            bool isReference = (identifier & 1) == 0;

            //Are we dealing with a reference?
            if (isReference)
            {
                int reference = identifier >> 1;
                return new AMF3Reference(reference, this);
            }
            else
            {
                
                //if this is not a reference, read the next 29 bits of U29 for the string length!
                int xmlLength = CheckLength(identifier >> 1);

                //read the string
                byte[] bytes = new byte[xmlLength];
                reader.Read(bytes, 0, xmlLength);

                String xmlStr = Encoding.UTF8.GetString(bytes);
                
                // This marker is wrapped as AMF0XML, while 0x0b gives AMF3XML.
                AMF0XML xml = new AMF0XML(xmlStr, this);

                //Add this XML to the list of known Objects - it doesn't really matter for the cache table
                AddObjectReference(xml);

                return xml;
            }
        }
    }
}
