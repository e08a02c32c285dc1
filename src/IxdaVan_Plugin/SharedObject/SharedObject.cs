using System;

namespace SOReader.Sol
{
    public class SharedObject
    {
        //Indentation level and object numbering used while printing values
        public static int CurrentTab = 0;
        public static int ObjectCounter = 0;

        public static string TabString
        {
            get { return new String('\t', CurrentTab); }
        }
    }
}
