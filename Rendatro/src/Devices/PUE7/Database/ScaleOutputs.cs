/*
 * Presents twelve output flags as boolean properties over bits 0 to 11 of an integer mask that is
 * held elsewhere and reached only through the getter and setter delegates passed to the
 * constructor. Out01 maps to bit 0, and so on through Out12 at bit 11. Every read or write goes
 * back to the owner's mask, so nothing is cached here. The expandable converter lets a property
 * grid show the flags as child rows.
 */
using System;
using System.ComponentModel;

using Rendatro.Communication.Localization;

namespace Rendatro.Devices.PUE7.Database
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ScaleOutputs
    {        
        public delegate T GetT<out T>();
        public delegate void SetT<T>(T value);

        GetT<int> GetMask;
        SetT<int> SetMask;

        /// <summary>
        /// Both delegates are called on every property access, so a null get makes every getter,
        /// every setter and ToString throw.
        /// </summary>
        public ScaleOutputs(GetT<int> get, SetT<int> set)
        {
            GetMask = get;
            SetMask = set;
        }

        [DisplayNameEx("Out01")]
        [TypeConverter(typeof(Rendatro.Utils.LocalizedBooleanConverter))]
        public bool Out01
        {
            get { return Get(0); }
            set { Set(0, value); }
        }

        [DisplayNameEx("Out02")]
        [TypeConverter(typeof(Rendatro.Utils.LocalizedBooleanConverter))]
        public bool Out02
        {
            get { return Get(1); }
            set { Set(1, value); }
        }

        [DisplayNameEx("Out03")]
        [TypeConverter(typeof(Rendatro.Utils.LocalizedBooleanConverter))]
        public bool Out03
        {
            get { return Get(2); }
            set { Set(2, value); }
        }

        [DisplayNameEx("Out04")]
        [TypeConverter(typeof(Rendatro.Utils.LocalizedBooleanConverter))]
        public bool Out04
        {
            get { return Get(3); }
            set { Set(3, value); }
        }

        [DisplayNameEx("Out05")]
        [TypeConverter(typeof(Rendatro.Utils.LocalizedBooleanConverter))]
        public bool Out05
        {
            get { return Get(4); }
            set { Set(4, value); }
        }

        [DisplayNameEx("Out06")]
        [TypeConverter(typeof(Rendatro.Utils.LocalizedBooleanConverter))]
        public bool Out06
        {
            get { return Get(5); }
            set { Set(5, value); }
        }

        [DisplayNameEx("Out07")]
        [TypeConverter(typeof(Rendatro.Utils.LocalizedBooleanConverter))]
        public bool Out07
        {
            get { return Get(6); }
            set { Set(6, value); }
        }

        [DisplayNameEx("Out08")]
        [TypeConverter(typeof(Rendatro.Utils.LocalizedBooleanConverter))]
        public bool Out08
        {
            get { return Get(7); }
            set { Set(7, value); }
        }

        [DisplayNameEx("Out09")]
        [TypeConverter(typeof(Rendatro.Utils.LocalizedBooleanConverter))]
        public bool Out09
        {
            get { return Get(8); }
            set { Set(8, value); }
        }

        [DisplayNameEx("Out10")]
        [TypeConverter(typeof(Rendatro.Utils.LocalizedBooleanConverter))]
        public bool Out10
        {
            get { return Get(9); }
            set { Set(9, value); }
        }

        [DisplayNameEx("Out11")]
        [TypeConverter(typeof(Rendatro.Utils.LocalizedBooleanConverter))]
        public bool Out11
        {
            get { return Get(10); }
            set { Set(10, value); }
        }

        [DisplayNameEx("Out12")]
        [TypeConverter(typeof(Rendatro.Utils.LocalizedBooleanConverter))]
        public bool Out12
        {
            get { return Get(11); }
            set { Set(11, value); }
        }
        

        bool Get(int index)
        {
            int mask = (1 << index);
            return (GetMask() & mask) == 0 ? false : true;
        }

        /// <summary>
        /// Works as a read-modify-write: it reads the current mask, sets or clears one bit and
        /// writes the whole mask back, leaving the other bits unchanged. With mask 5 (binary 101),
        /// setting Out02 gives 5 | 2 = 7, and then clearing Out01 gives 7 &amp; ~1 = 6.
        /// </summary>
        void Set(int index, bool value)
        {
            int mask = (1 << index);
            if (value)
                SetMask(GetMask() | mask);
            else
                SetMask(GetMask() & ~mask);
        }

        /// <summary>
        /// Shows the mask in binary padded to twelve digits, so 6 becomes 000000000110. PadLeft
        /// never trims, so a mask with bits above 11 set prints more than twelve digits.
        /// </summary>
        public override string ToString()
        {
            return Convert.ToString(GetMask(), 2).PadLeft(12, '0');
        }
    }
}
