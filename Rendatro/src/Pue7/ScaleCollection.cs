/*
 * Keeps the scales stored as subfolders of one directory, loading a subfolder only if it has a
 * configuration. Two lists run in parallel, scales and names, with the name at each index
 * belonging to the scale at the same index. Add and Remove update both lists, and lookups by name
 * go through names to find the index into scales. Removing a scale also calls its DeleteScale.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;

using Rendatro.Communication;

namespace Rendatro.Pue7
{
    public class ScaleCollection : IEnumerable<Scale>
    {
        List<Scale> scales;
        List<string> names;

        public readonly string Path;

        /// <summary>
        /// CreateDirectory does nothing if the folder already exists. Subfolders without a
        /// configuration are skipped and never appear in the collection.
        /// </summary>
        internal ScaleCollection(string path)
        {
            Path = path;
            Directory.CreateDirectory(path);

            scales = new List<Scale>();
            names = new List<string>();
            DirectoryInfo di = new DirectoryInfo(path);
            DirectoryInfo[] directories = di.GetDirectories();

            foreach (DirectoryInfo directory in directories)
            {
                Scale current = new Scale(path, directory.Name);
                if (current.HasConfiguration())
                {
                    scales.Add(current);
                    names.Add(current.Name);
                }
            }
        }
        
        public int Count
        {
            get { return scales.Count; }
        }
        
        public int IndexOf(Scale scale)
        {
            return scales.IndexOf(scale);
        }
        
        /// <summary>
        /// Throws ArgumentNullException for a null or empty name or connection string, and
        /// ArgumentException for a malformed connection string or a name already present. Names
        /// compare case-sensitively, so "A" and "a" can both exist. The folder is created before
        /// the Scale is built.
        /// </summary>
        public Scale Add(string name, byte address, string connectionString)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            if (string.IsNullOrEmpty(connectionString))
                throw new ArgumentNullException("connectionString");

            if (!ConnectionStringBuilder.IsValid(connectionString))
                throw new ArgumentException("Niepoprawny format.", "connectionString");

            if (names.Contains(name))
                throw new ArgumentException("Waga o tej nazwie juz istnieje.", "name");

            Directory.CreateDirectory(System.IO.Path.Combine(Path, name));

            Scale scale = new Scale(Path, name, address, connectionString);
            scales.Add(scale);
            names.Add(scale.Name);
            return scale;
        }

        /// <summary>
        /// Iterates over a copy, because Remove changes the scales list during the loop.
        /// </summary>
        public void RemoveAll()
        {
            foreach (Scale scale in scales.ToArray())
            {
                Remove(scale);
            }
        }

        /// <summary>
        /// Returns true for any non-null scale, even one not in this collection, after calling its
        /// DeleteScale.
        /// </summary>
        public bool Remove(Scale scale)
        {
            if (scale == null)
                return false;
            scale.DeleteScale();
            scales.Remove(scale);
            names.Remove(scale.Name);
            return true;
        }
        
        public void Remove(int index)
        {
            Remove(scales[index]);
        }
        
        /// <summary>
        /// An unknown name gives index -1, and the call then throws ArgumentOutOfRangeException.
        /// The name indexer below behaves the same way.
        /// </summary>
        public void Remove(string name)
        {
            Remove(names.IndexOf(name));
        }

        public Scale this[int index]
        {
            get { return scales[index]; }
        }
        
        public Scale this[string name]
        {
            get { return this[names.IndexOf(name)]; }
        }

        public bool Contains(Scale scale)
        {
            return scales.Contains(scale);
        }
        
        public bool Contains(string name)
        {
            return (names.IndexOf(name)) > -1;
        }

        public Scale[] ToArray()
        {
            return scales.ToArray();
        }

        public string[] GetNames()
        {
            return names.ToArray();
        }

        /// <summary>
        /// An exception from one connection stops the loop, so later scales stay unconnected.
        /// </summary>
        public void ConnectAll()
        {
            foreach (Scale scale in this)
            {
                scale.Connection.Connect();
            }
        }

        public void DisconnectAll()
        {
            foreach (Scale scale in this)
            {
                scale.Connection.Disconnect();
            }
        }

        public IEnumerator<Scale> GetEnumerator()
        {
            return scales.GetEnumerator();
        }

        #region Enumerator
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return scales.GetEnumerator();
        }
        #endregion
    }
}
