/*
 * Describes one indexed, named, typed item whose values are fixed at construction, with a display
 * name localised from its name. ToString joins the index, name, type name and type code with
 * hyphens; index 2, name "Price", type name "Double" and TypeCode.Double give
 * "2-Price-Double-Double".
 */
using System;
using System.Diagnostics;
using System.Linq;
using Rendatro.Communication.Localization;
using System.ComponentModel;

namespace Rendatro.Pue7
{
    [DebuggerDisplay("{Index} {Name} {TypeCode}")]
    [ReadOnly(true)]
    public class SequentialItem
    {
        public SequentialItem(int index, string name, string typeName, TypeCode typeCode)
        {
            Index = index;
            Name = name;
            TypeName = typeName;
            TypeCode = typeCode;

            DisplayName = AttributeLocalizer.Localize(null, name);
        }

        public int Index { get; private set; }

        public string Name { get; private set; }

        public string TypeName { get; private set; }

        public TypeCode TypeCode { get; private set; }

        public string DisplayName { get; private set; }

        public override string ToString()
        {
            return string.Format("{0}-{1}-{2}-{3}", this.Index, this.Name, this.TypeName, this.TypeCode);
        }
    }
}
