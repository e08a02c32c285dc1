/*
 * Stores a dense AMF3 array as an ArrayList that AMF3Deserializer.ReadArray fills when the array
 * has no named keys.
 */
using System;
using SOReader.Sol.AMF;
using System.Collections;


namespace SOReader.Sol.AMF.DataType
{
    public class AMF3ArrayList: AMFBase
    {
        public AMF3ArrayList(IDeserializer p)
        :base( new ArrayList(), p)
        {
            Name = "Array";
            amftype = AMFType.AMF3_ARRAYLIST;
        }

        /// <summary>
        /// The capacity is the element count that CheckLength has already bounded by the remaining
        /// stream.
        /// </summary>
        public AMF3ArrayList(int capacity, IDeserializer p):
            base(new ArrayList(capacity), p)
            
        {
            Name = "Array";
            amftype = AMFType.AMF3_ARRAYLIST;
        }

        /// <summary>
        /// Each branch lowers CurrentTab again, so the shared indentation stays balanced; an empty
        /// list prints as "[object #3, class 'Array'] []" for ObjectId 3, and items print as
        /// "\r\n0: value,".
        /// </summary>
        public override string ToString()
        {
            SharedObject.CurrentTab++;
            string s = "[object #" + ObjectId + ", class '" + Name + "'] [";

            if (((ArrayList)Source).Count > 0)
            {
                for (int i = 0; i < ((ArrayList)Source).Count; i++)
                {
                    s +=  "\r\n" + i + ": " + ((ArrayList)Source)[i].ToString() + ",";
                }

                SharedObject.CurrentTab--;
                s += "\r\n" + SharedObject.TabString + "]";
            }
            else
            {
                SharedObject.CurrentTab--;
                s += "]";
            }

            return s;

        }

    }
}
