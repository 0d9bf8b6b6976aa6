/*
 * A display name for the property grid that is translated on every read. The key passed in is kept
 * as the base DisplayNameValue and looked up through AttributeLocalizer in the current UI culture,
 * with the key itself as the default.
 */
using System;
using System.ComponentModel;

namespace Rendatro.Communication.Localization
{
    /// <summary>
    /// Nazwa wyświetlana w siatce właściwości, przetłumaczona według klucza.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Event)]
    public class DisplayNameExAttribute : DisplayNameAttribute
    {
        public DisplayNameExAttribute(string key) : base(key) { }

        public override string DisplayName
        {
            get { return AttributeLocalizer.Localize(null, DisplayNameValue); }
        }
    }
}
