/*
 * Delegate types for callbacks that carry byte arrays, a success flag or an untyped object.
 */
using PELVIREX;
using SimpleJSON;

namespace PELVIREX
{
    public delegate void BytesMethod(byte[] bytes);
    public delegate void BoolBytesMethod(bool b, byte[] bytes);

    public delegate void BytesObjMethod(byte[] bytes, object o);

    public delegate void ObjectMethod(object o);
}
