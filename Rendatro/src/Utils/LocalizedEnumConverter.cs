/*
 * Supplies an EnumConverter that shows enum member names in localized form and accepts either
 * localized or original names back. For each converter, LocalizedEnumMappingNames builds a
 * case-insensitive lookup from both the original and the localized name of every member to a pair
 * holding both. ConvertTo lets the base converter produce comma-separated original names and swaps
 * each one for its localized text. ConvertFrom does the reverse before handing the string to the
 * base parser. The static RegisterOn methods attach the converter to a type through
 * TypeDescriptor, so later converter lookups for that type can find it.
 */
using System;
using System.Collections.Generic;
using Rendatro.Communication.Localization;

namespace Rendatro.Utils
{
    [System.Security.Permissions.HostProtectionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, SharedState = true)]
    public class LocalizedEnumConverter : System.ComponentModel.EnumConverter
    {
        private LocalizedEnumMappingNames mappingNames = null;

        #region RegistrationOnEnum

        public static void RegisterOnSystemEnum()
        {
            RegisterOn(typeof(System.Enum));
        }

        public static void RegisterOn<enumType>() where enumType : System.IComparable, System.IFormattable, System.IConvertible
        {
            RegisterOn(typeof(enumType));
        }

        public static void RegisterOn(System.Type enumType)
        {
            if (enumType == null) throw new System.ArgumentNullException("enumType");
            // The second test admits System.Enum itself, which RegisterOnSystemEnum passes, and it
            // is also true for any type that Enum can be assigned to, such as object.
            if (enumType.IsSubclassOf(typeof(System.Enum)) == false && enumType.IsAssignableFrom(typeof(System.Enum)) == false) throw new System.ArgumentException("Argument must by based on Enum", "enumType");

            System.ComponentModel.TypeDescriptor.AddAttributes(enumType, GetAttribute());
        }

        public static System.ComponentModel.TypeConverterAttribute GetAttribute()
        {
            // The converter is stored by its assembly-qualified name, which TypeDescriptor
            // resolves to the type when a converter is needed.
            return new System.ComponentModel.TypeConverterAttribute(typeof(LocalizedEnumConverter).AssemblyQualifiedName);
        }

        #endregion

        public LocalizedEnumConverter(System.Type type)
            : base(type)
        {
            // The mapping is built once, so names stay as AttributeLocalizer returned them when
            // this converter was created.
            mappingNames = new LocalizedEnumMappingNames(type);
        }

        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Type sourceType)
        {
            if (sourceType == typeof(string) || sourceType == typeof(System.Enum[]))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Type destinationType)
        {
            if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor) || destinationType == typeof(System.Enum[]))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value != null && value is string)
            {
                string val = (string)value;
                List<string> strList = new List<string>();

                foreach (string v in val.Split(','))
                {
                    if (string.IsNullOrEmpty(v))
                        continue;

                    // Each trimmed token is looked up, ignoring case, as either an original or a
                    // localized name and replaced by the original, and tokens that match neither
                    // are dropped; for example, with member Red localized as Rot, "rot, Blue"
                    // becomes "Red, Blue".
                    if (mappingNames.ContainsKey(v.Trim()))
                        strList.Add(mappingNames[v.Trim()].Original);
                }

                if (strList.Count > 0)
                    return base.ConvertFrom(context, culture, string.Join(", ", strList.ToArray()));
            }

            // Reached for non-string input and when no token matched; in that case the base
            // converter parses the raw text and rejects names it does not know.
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
        {
            if (destinationType == typeof(string) && value != null)
            {
                // For a flags combination the base output lists the original names separated by ",
                // ", and for a value with no name it is a number such as "5", which has no mapping
                // and is kept as it is.
                string valueList = (string)base.ConvertTo(context, culture, value, destinationType);
                List<string> strList = new List<string>();

                foreach (string val in valueList.Split(','))
                {
                    if (string.IsNullOrEmpty(val))
                        continue;

                    if (mappingNames.ContainsKey(val.Trim()))
                        strList.Add(mappingNames[val.Trim()].Localized);
                    else
                        strList.Add(val.Trim());
                }

                return string.Join(", ", strList.ToArray());
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetStandardValuesExclusive(System.ComponentModel.ITypeDescriptorContext context)
        {
            // False for enums marked with Flags, so an editor may accept values other than the
            // listed members, such as combinations.
            return !EnumType.IsDefined(typeof(System.FlagsAttribute), false);
        }

        public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            return true;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            return base.GetStandardValues(context);
        }

        public override bool IsValid(System.ComponentModel.ITypeDescriptorContext context, object value)
        {
            return base.IsValid(context, value);
        }
    }

    /// <summary>
    /// Uses OrdinalIgnoreCase keys, and one MappingItem can sit under two keys, its original name
    /// and its localized text.
    /// </summary>
    class LocalizedEnumMappingNames : Dictionary<string, LocalizedEnumMappingNames.MappingItem>
    {
        public class MappingItem
        {
            public string Original;
            public string Localized;

            public MappingItem(string original, string localized)
            {
                this.Original = original;
                this.Localized = localized;
            }
        }

        public readonly System.Type EnumType;

        public LocalizedEnumMappingNames(System.Type enumType)
            : base(System.StringComparer.OrdinalIgnoreCase)
        {
            if (enumType == null) throw new System.NullReferenceException();
            if (enumType.IsEnum == false) throw new System.ArgumentException("Parameter must by Enum type.", "enumType");

            EnumType = enumType;

            foreach (string name in System.Enum.GetNames(enumType))
            {
                MappingItem mItem = new MappingItem(name, AttributeLocalizer.Localize(null, name));
                // The indexer lets an original name overwrite any earlier entry under that key,
                // while a localized key is added only when it is free, so original names win over
                // localized ones, and among equal localized texts the member listed first by
                // Enum.GetNames keeps the key.
                this[mItem.Original] = mItem;
                if(ContainsKey(mItem.Localized) == false)
                    this.Add(mItem.Localized, mItem);
            }
        }

        public static LocalizedEnumMappingNames Create(System.Type enumType)
        {
            return new LocalizedEnumMappingNames(enumType);
        }
    }
}
