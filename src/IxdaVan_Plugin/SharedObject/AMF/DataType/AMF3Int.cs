/*
 * Holds an AMF3 integer decoded by ReadInteger as a boxed int, printed in plain decimal.
 */
using SOReader.Sol.AMF;


namespace SOReader.Sol.AMF.DataType
{
    public class AMF3Int : AMFBase
    {

    public AMF3Int(int source, IDeserializer p): base(source, p)
    {
        Name = "Int";
        amftype = AMFType.AMF3_INT;
    }

    public override string ToString()
    {
        return ((int)Source).ToString();
    }

    }
}
