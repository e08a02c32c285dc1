namespace SOReader.Sol.AMF.DataType
{
    public class AMFObjectWithClassInstance : AMFObjectInstance
    {
        public AMFObjectWithClassInstance(AMFClassDefinition classDefinition, IDeserializer p)
            : base(p)
        {
            //anonymous objects have an empty class name
            if (classDefinition.Name.Length > 0)
                Name = classDefinition.Name;
            amftype = AMFType.AMF3_OBJECT;
        }
    }
}
