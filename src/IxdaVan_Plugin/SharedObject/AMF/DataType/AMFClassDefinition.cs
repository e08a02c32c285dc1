using System;
using System.Collections.Generic;

namespace SOReader.Sol.AMF.DataType
{
    //The traits of a typed object: its class name and its sealed member names
    public class AMFClassDefinition : AMFBase
    {
        private bool externalizable;
        private bool dynamic;

        public AMFClassDefinition(IAMFBase name, bool externalizable, bool dynamic, IDeserializer p)
            : base(new List<string>(), p)
        {
            Name = (string)name.Source;
            this.externalizable = externalizable;
            this.dynamic = dynamic;
        }

        public void AddProperty(string name)
        {
            ((List<string>)Source).Add(name);
        }

        public string GetProperty(int i)
        {
            return ((List<string>)Source)[i];
        }

        public int MemberCount
        {
            get { return ((List<string>)Source).Count; }
        }

        public bool IsExternalizable
        {
            get { return externalizable; }
        }

        public bool IsDynamic
        {
            get { return dynamic; }
        }
    }
}
