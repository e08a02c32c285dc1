using System.IO;

namespace SOReader.Sol.AMF.Exceptions
{
    //Thrown on a type marker that the format doesn't know
    public class UnknownTagException : IOException
    {
        public UnknownTagException(string message)
            : base(message)
        {
        }
    }
}
