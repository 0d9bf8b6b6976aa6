using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using Rendatro.Streaming;

namespace Rendatro.Pue7
{
    public static class Utils
    {
        /// <summary>
        /// Weryfikuje mozliwosc poprawnego nazwania katalogu.
        /// </summary>
        public static bool ValidateRealDirectoryName(string name)
        {
            // Names with invalid file name characters are rejected here before anything touches
            // the disk.
            if (string.IsNullOrEmpty(name) || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                return false;
            DirectoryInfo di = null;
            try
            {
                // The name is checked by actually creating a directory under the temp folder, with
                // a fixed prefix in front of the name. If creation succeeds, the operating system
                // accepts the name.
                di = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "xa1t35gv" + name));
                return true;
            }
            catch { return false; }
            finally
            {
                // This runs after return true as well, so the probe directory is removed in every
                // case where it was created.
                if (di != null)
                    di.Delete();
            }
        }
        /// <summary>
        /// Ustala czy obiekt posiada dany atrybut.
        /// </summary>
        public static bool HasAttribute<attributeType> (object instance) where attributeType : Attribute
        {
            if (instance == null)
                throw new ArgumentNullException("instance");
            // With inherit set to false, an attribute declared only on a base class does not
            // count.
            return instance.GetType().GetCustomAttributes(typeof(attributeType), false).Length > 0;
        }
        /// <summary>
        /// Ustala czy typ danych zawiera dany atrybut.
        /// </summary>
        public static bool HasAttribute<attributeType> (Type type) where attributeType : Attribute
        {
            if (type == null)
                throw new ArgumentNullException("type");
            return type.GetCustomAttributes(typeof(attributeType), false).Length > 0;
        }

        /// <summary>
        /// Analizuje dany typ tabeli i zwraca szczegolowe informace o swoich atrybutach.
        /// </summary>
        public static SequentialItem[] GetSequentialInfo<T>() where T : SequentialSerializer, new()
        {
            Type type = typeof(T);

            //--- Examine class and find member variables that are marked with Serializer attriubte
            MemberInfo[] members = type.GetMembers();
            List<SequentialItem> seqmem = new List<SequentialItem>();
            foreach (MemberInfo mi in members)
            {
                // This passes inherit as true, unlike HasAttribute. Only public members are
                // examined, because GetMembers was called without binding flags.
                object[] attribs = mi.GetCustomAttributes(typeof(SequentialAttribute), true);
                for (int j = 0; j < attribs.Length; j++)
                {
                    //--- Found attrib, create new MemberAttr structure and add it to the indexed list
                    SequentialAttribute attr = (SequentialAttribute)attribs[j];
                    int index = attr.Index;
                    string name = mi.Name;

                    Type mtype = null;
                    switch (mi.MemberType)
                    {
                        case MemberTypes.Field: mtype = type.GetField(name).FieldType; break;
                        case MemberTypes.Property: mtype = type.GetProperty(name).PropertyType; break;
                    }
                    // Non-primitive types give TypeCode.Object, so the full type name is kept as
                    // well.
                    var code = Type.GetTypeCode(mtype);
                    var fullType = mtype.FullName;

                    var newItem = new SequentialItem(index, name, fullType, code);
                    seqmem.Add(newItem);
                }
            }

            // This returns null, not an empty array, when no member is marked. Callers such as
            // Table.Update pass the result straight to foreach.
            if (seqmem.Count < 1)
                return null;

            //--- To create object representation we can add members one by one in their order byt we 
            //--- can zero index (first member) and enlarge array every time a member is added, but
            //--- using generic LIST and resizeable arrays is an ineffective solution, therefore we
            //--- may create a proper array first and fill it as members are sorted by their index
            SequentialItem[] memarr = new SequentialItem[seqmem.Count];
            // The indexes must run from 0 to Count-1 without gaps. For indexes 0, 1 and 2 all
            // three slots are filled. For 0 and 2 the index 2 is out of range and throws. A
            // duplicate index overwrites an earlier item and leaves a null slot.
            foreach (SequentialItem smi in seqmem)
                memarr[smi.Index] = smi;
            seqmem.Clear();
            seqmem = null;
            return memarr;
        }
    }
}
