namespace SOReader.Sol.AMF.DataType
{
    public class AMF0Null: AMFBase
    {
        public AMF0Null(IDeserializer p) :
            base(null, p)
        {
            Name = "null";
            amftype = AMFType.AMF0_NULL;
        }

        public override string ToString()
        {
            return "null";
        }
    }
}
