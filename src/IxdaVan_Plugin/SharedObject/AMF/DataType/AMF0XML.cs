namespace SOReader.Sol.AMF.DataType
{
    public class AMF0XML : AMFBase
    {
        public AMF0XML(string source, IDeserializer p): base(source, p)
        {
            Name = "XMLDocument";
            amftype = AMFType.AMF0_XML_STRING;
        }

        public override string ToString()
        {
            return (string)Source;
        }
    }
}
