using SOReader.Sol.AMF;

namespace SOReader.Sol.AMF.DataType
{
    public class AMF0Boolean : AMFBase
    {
        public AMF0Boolean(bool source, IDeserializer p): base(source, p)
        {
            Name = "Boolean";
            amftype = AMFType.AMF0_BOOLEAN;
        }

        public override string ToString()
        {
            return (bool)Source ? "true" : "false";
        }
    }
}
