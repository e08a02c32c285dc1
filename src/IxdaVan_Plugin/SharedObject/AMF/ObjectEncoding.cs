/*
 * Names the two AMF encoding versions, zero for AMF0 and one for AMF3.
 */
using SOReader.Sol.AMF;

namespace SOReader.Sol
{
    public enum ObjectEncoding
    {
        AMF0 = 0x00,
        AMF3 = 0x01
    }
}
