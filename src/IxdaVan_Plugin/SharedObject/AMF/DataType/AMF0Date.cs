/*
 * Wraps a decoded date, already shifted to local time by AMF3Deserializer.ReadDate.
 */
using System;
using SOReader.Sol.AMF;

namespace SOReader.Sol.AMF.DataType
{
    public class AMF0Date: AMFBase
    {
 
    public AMF0Date(DateTime source, IDeserializer p): base(source, p)
    {
        Name = "Date";
        amftype = AMFType.AMF0_DATE;
    }

    public override string ToString()
    {
        // The printed number comes from the shared ObjectCounter, bumped on every call, not from
        // ObjectId.
        SharedObject.ObjectCounter++;
        return "[object #" + SharedObject.ObjectCounter
            + ", class '" + Name + "'] {" +
             ((DateTime)Source).ToLongDateString() + " " +
             ((DateTime)Source).ToLongTimeString() + "}";
    }

    }
}
