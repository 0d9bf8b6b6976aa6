using System;
using System.ComponentModel;

namespace Rendatro.Utils
{
    public class LocalizedBooleanConverter : BooleanConverter
    {
        /// <summary>
        /// Replace standard boolean converter with this one
        /// </summary>
        /// <remarks>
        /// You might want to do this in the Main of the executable or 
        /// the static constructor of a library
        /// </remarks>
        public static void RegisterGlobal()
        {
            // Affects every later TypeDescriptor.GetConverter lookup for bool in the process, so
            // it must run before any grid or converter for bool is created.
            TypeDescriptor.AddAttributes(typeof(bool), new TypeConverterAttribute(typeof(LocalizedBooleanConverter).AssemblyQualifiedName));
        }

        #region Overrides

        /// <summary>
        /// Just like base, but takes localized true/false value as input
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is String)
            {
                string s = ((string)value).Trim();
                // An exact, case-sensitive match after trimming; the culture argument is not used
                // here, and anything unmatched falls back to the standard "True"/"False" parsing.
                if (s.Equals(Rendatro.Communication.Localization.AttributeLocalizer.Localize(null, bool.FalseString)))
                    return false;

                if (s.Equals(Rendatro.Communication.Localization.AttributeLocalizer.Localize(null, bool.TrueString)))
                    return true;
            }

            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Just like base, but returns localized true/false when targeting a string
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // The unboxing throws if value is null or not a bool.
                if ((bool)value)
                    return Rendatro.Communication.Localization.AttributeLocalizer.Localize(null, bool.TrueString);
                else
                    return Rendatro.Communication.Localization.AttributeLocalizer.Localize(null, bool.FalseString);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        #endregion
    }
}
