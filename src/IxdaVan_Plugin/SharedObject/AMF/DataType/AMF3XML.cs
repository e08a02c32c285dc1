namespace SOReader.Sol.AMF.DataType
{
    public class AMF3XML : AMFBase
    {
        public AMF3XML(string source, IDeserializer p): base(source, p)
        {
            Name = "XML";
            amftype = AMFType.AMF3_XML;
        }

        public override string ToString()
        {
            return (string)Source;
        }
    }
}
