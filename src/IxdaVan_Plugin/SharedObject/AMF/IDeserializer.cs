/*
 * Contract that value classes use to reach their parser: the BinaryReader, the object reference
 * table that back-references index into, and ReadPacket.
 */
using System.IO;
using SOReader.Sol.AMF.DataType;

namespace SOReader.Sol.AMF
{
    public interface IDeserializer
    {
        int CountObjectReferences
        {
            get;
        }

        BinaryReader Reader
        {
            get;
        }

        void AddObjectReference(IAMFBase obj);

        void InsertObjectReference(int index, IAMFBase obj);

        IAMFBase FindObjectReference(int reference);

        IAMFBase ReadPacket();

    }
}
