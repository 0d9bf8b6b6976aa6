/*
 * Marks a field or property with its position index, one per member, inherited by derived classes.
 */
using System;

namespace Rendatro.Streaming
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class SequentialAttribute : Attribute
    {
        public readonly int Index;

        public SequentialAttribute(int index)
        {
            Index = index;
        }        
    }
}
