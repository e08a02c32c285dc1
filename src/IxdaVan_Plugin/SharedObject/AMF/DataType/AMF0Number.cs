using SOReader.Sol.AMF;

namespace SOReader.Sol.AMF.DataType
{
    public class AMF0Number : AMFBase
    {
        public AMF0Number(double source, IDeserializer p): base(source, p)
        {
            Name = "Number";
            amftype = AMFType.AMF0_NUMBER;
        }

        public override string ToString()
        {
            return ((double)Source).ToString();
        }
    }
}
