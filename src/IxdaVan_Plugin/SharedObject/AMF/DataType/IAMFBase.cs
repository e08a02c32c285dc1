using System;
using SOReader.Sol.AMF;

namespace SOReader.Sol.AMF.DataType
{
    /// <summary>
    /// Common shape of decoded values. Source's runtime type follows AmfType, for example a
    /// Dictionary for mixed arrays and an ArrayList for array lists.
    /// </summary>
    public interface IAMFBase
    {
    	string Name
        {
            get;
            set;
        }

	    Object Source
        {
            get;
            set;
        }


        //Used when deserializing Object AMF0Objects so that multiple occurences of the same Object
        // can be written in a compressed form.
        int ObjectId
        {
            get;
            set;
        }

        //Easy type identification
        AMFType AmfType
        {
            get;
            set;
        }

        IDeserializer Parser
        {
            get;
        }
    }
}
