using System;
using System.Collections.Generic;

namespace SOReader.Sol.AMF.DataType
{
    public class AMFObjectInstance : AMFBase
    {
        public AMFObjectInstance(IDeserializer p)
            : base(new Dictionary<string, Object>(), p)
        {
            Name = "Object";
            amftype = AMFType.AMF0_OBJECT;
        }

        //properties keep the order in which they were read
        public void Put(string name, Object value)
        {
            ((Dictionary<string, Object>)Source)[name] = value;
        }

        public override string ToString()
        {
            SharedObject.CurrentTab++;
            string s = "[object #" + ObjectId + ", class '" + Name + "'] {";
            foreach (KeyValuePair<string, Object> property in (Dictionary<string, Object>)Source)
            {
                s += "\r\n" + SharedObject.TabString + property.Key + ": " + property.Value.ToString() + ",";
            }

            SharedObject.CurrentTab--;
            s += "\r\n" + SharedObject.TabString + "}";
            return s;
        }
    }
}
