/*
 * Declares documentation attributes whose constructors discard their string keys, so at runtime
 * they carry no data and only mark members.
 */
using System;

namespace NatShareU.Docs
{
    public sealed class DocAttribute : Attribute
    {
        public DocAttribute(string descriptionKey) { }
        public DocAttribute(string summaryKey, string descriptionKey) { }
    }
    public sealed class CodeAttribute : Attribute
    {
        public CodeAttribute(string key) { }
    }
    public sealed class RefAttribute : Attribute
    {
        public RefAttribute(params string[] keys) { }
    }
}
