/*
 * Holds a string value; AMF3Deserializer.ReadString builds it from raw bytes, and its Source also
 * feeds class member names and dynamic keys.
 */
using System;
using System.Text;
using SOReader.Sol.AMF;


namespace SOReader.Sol.AMF.DataType
{
    public class AMF0String : AMFBase
    {
    
    /*
     * Constructors
     */
    public AMF0String(string source, IDeserializer p): base(source, p)
    {
        Name = "String";
        AmfType = AMFType.AMF0_STRING;
    }

    /// <summary>
    /// Decodes the bytes as UTF-8, so an empty array yields an empty string.
    /// </summary>
    public AMF0String(byte [] source, IDeserializer p): 
        base(Encoding.UTF8.GetString(source), p)
    {
        Name = "String";
        amftype = AMFType.AMF0_STRING;
        
    }

    public override string ToString()
    {
        return "\"" + Source + "\"";
    }
    
    }
}
