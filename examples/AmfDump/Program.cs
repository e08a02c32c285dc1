using System;
using System.IO;
using SOReader.Sol;
using SOReader.Sol.AMF;

//Reads a file of AMF values and prints each one
ObjectEncoding encoding;
if (args.Length != 2 || !Enum.TryParse(args[0], true, out encoding) || !Enum.IsDefined(encoding))
{
    Console.Error.WriteLine("usage: AmfDump amf0|amf3 FILE");
    return 2;
}

try
{
    using BinaryReader reader = new BinaryReader(File.OpenRead(args[1]));
    IDeserializer deserializer = encoding == ObjectEncoding.AMF3 ? new AMF3Deserializer(reader) : new AMF0Deserializer(reader);
    while (reader.BaseStream.Position < reader.BaseStream.Length)
        Console.WriteLine(deserializer.ReadPacket().ToString());
}
catch (IOException e)
{
    Console.Error.WriteLine(e.Message);
    return 1;
}
return 0;
