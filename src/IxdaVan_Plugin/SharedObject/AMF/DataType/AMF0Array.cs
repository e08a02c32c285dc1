/*
 * Stores an AMF mixed array as a string-keyed dictionary, which AMF3Deserializer.ReadArray fills
 * with named entries first and then index keys "0" onward.
 */
using System;
using System.Collections.Generic;
using SOReader.Sol.AMF;


namespace SOReader.Sol.AMF.DataType
{
    public class AMF0Array : AMFBase
    {
            
    public AMF0Array(IDeserializer p)
    :base( new Dictionary<string, Object>(), p)
    {
        Name = "Mixed";
        amftype = AMFType.AMF0_ARRAY;
    }

    /// <summary>
    /// Presizes the dictionary with the dense element count read from the stream.
    /// </summary>
    public AMF0Array(int capacity, IDeserializer p):
        base(new Dictionary<string, Object>(capacity), p)
    {
        Name = "Mixed";
        amftype = AMFType.AMF0_ARRAY;
    }

    public override string ToString()
    {
        SharedObject.CurrentTab++;
        string s = "[object #" + ObjectId + ", class '" + Name + "'] [";
        Dictionary<String, Object>.Enumerator it = ((Dictionary<String, Object>)Source).GetEnumerator();
        // MoveNext's result goes unchecked; past the last entry Current is a default pair, and
        // ToString on its null Value throws, which the catch turns into the loop exit.
        while (true)
        {
            it.MoveNext();
            try
            {
                s += "\r\n" +
                        SharedObject.TabString + it.Current.Key + ": " + it.Current.Value.ToString() + ",";
            }
            catch (NullReferenceException)
            {
                break;
            }
        }

        SharedObject.CurrentTab--;
        s += "\r\n" + SharedObject.TabString + "]";
        return s;

    }
    }
}
