using System;
using SOReader.Sol.AMF;

namespace SOReader.Sol.AMF.DataType
{
    public class AMFBase : IAMFBase
    {
        protected AMFType amftype;
        private IDeserializer parser;

        public AMFBase(Object source, IDeserializer p)
        {
            Source = source;
            parser = p;
        }

        public string Name
        {
            get;
            set;
        }

        public Object Source
        {
            get;
            set;
        }

        public int ObjectId
        {
            get;
            set;
        }

        public AMFType AmfType
        {
            get { return amftype; }
            set { amftype = value; }
        }

        public IDeserializer Parser
        {
            get { return parser; }
        }
    }
}
