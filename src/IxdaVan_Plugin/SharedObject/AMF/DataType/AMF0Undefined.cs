/*
 * Represents an undefined AMF value with a null Source, which AMF3Deserializer returns for tag
 * 0x00.
 */
namespace SOReader.Sol.AMF.DataType
{
    public class AMF0Undefined: AMFBase
    {
        public AMF0Undefined(IDeserializer p) :
            base(null, p)
        {
            Name = "undefined";
            amftype = AMFType.AMF0_UNDEFINED;
        }

        public override string ToString()
        {
            return "undefined";
        }
    }
}
