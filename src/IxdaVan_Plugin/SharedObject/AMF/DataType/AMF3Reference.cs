namespace SOReader.Sol.AMF.DataType
{
    public class AMF3Reference : AMFBase
    {
        //source is the 0-based index into the parser's object reference table
        public AMF3Reference(int source, IDeserializer p): base(source, p)
        {
            Name = "Reference";
            amftype = AMFType.AMF3_REFERENCE;
        }

        //name the referenced object only, so that an object holding itself prints once
        public override string ToString()
        {
            IAMFBase target = Parser.FindObjectReference((int)Source);
            return "[reference to object #" + target.ObjectId + ", class '" + target.Name + "']";
        }
    }
}
