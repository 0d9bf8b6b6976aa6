/*
 * Keeps INI-style text in memory as named sections of string key/value pairs, loading it from a
 * file in the constructor and writing it back with Save. Reading goes through Encoding.CheckLine
 * to classify each line and DecodeLine to unescape it. Writing goes through EncodeToArray, which
 * escapes brackets, equals signs and line breaks so they survive the round trip. Set raises
 * Changed through OnChanged, which also marks IsChanged; a successful Save clears it. The _loading
 * flag starts true until a constructor finishes and is also raised during a write, and Save
 * refuses to run while it is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace Rendatro.IO
{
  [DebuggerDisplay("Sections = {sections.Count}; Path = {Path}")]
  public class IniFile
  {
    public class MyDictionary : Dictionary<string, IniSection>
    {
      /// <summary>
      /// Section names are compared ignoring case with the invariant culture, so "General" and
      /// "general" resolve to the same section.
      /// </summary>
      internal MyDictionary() : base(StringComparer.InvariantCultureIgnoreCase) { }

      // Makes debugging a little easier...
      [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
      public KeyValuePair<string, IniSection>[] Keys
      {
        get { return new KeyValuePair<string, IniSection>[] { }; }
      }
    }

    [DllImport("KERNEL32.DLL", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, string lpReturnString, int nSize, string lpFilename);
    [DllImport("KERNEL32.DLL", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern int WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFilename);

    #region Encoding

    public static class Encoding
    {
      public const string CODE_CR = "<CR>";
      public const string CODE_LF = "<LF>";
      public const string CODE_CRLF = "<CRLF>";
      public const string CODE_EQUALS = "<EQUALS>";
      public const string CODE_SECTION_BEGIN = "<[>";
      public const string CODE_SECTION_END = "<]>";



      /// <summary>
      /// Writes each section as a bracketed header, then one "key = value" line per entry, then a
      /// blank line. Because IniSection is a StringDictionary, keys come back lowercased, so saved
      /// files always have lowercase keys. A file with no sections gives an empty array, which Save
      /// treats as nothing to write.
      /// </summary>
      public static string[] EncodeToArray(IniFile ini)
      {
        if (null == ini) return null;
        List<string> result = new List<string>();
        foreach (var section in ini.sections.Values)
        {
          result.Add("[" + EncodeLine(section.Name) + "]");
          foreach (DictionaryEntry entry in section)
            result.Add(EncodeLine((string)entry.Key) + " = " + EncodeLine((string)entry.Value));
          result.Add("");
        }
        return result.ToArray();
      }

      public static void DecodeLines(string[] lines)
      {
        if (null == lines || lines.Length < 1) return;
        for (int i = 0; i < lines.Length; ++i) lines[i] = DecodeLine(lines[i]);
      }

      /// <summary>
      /// Reverses EncodeLine. For example, "a&lt;EQUALS&gt;b&lt;LF&gt;c" becomes "a=b\nc". The
      /// result is trimmed, so surrounding whitespace is never preserved.
      /// </summary>
      public static string DecodeLine(string value)
      {
        if (string.IsNullOrEmpty(value)) return value;
        StringBuilder result = new StringBuilder(value.Trim());
        result.Replace(CODE_SECTION_BEGIN, "[");
        result.Replace(CODE_SECTION_END, "]");
        result.Replace(CODE_EQUALS, "=");
        result.Replace(CODE_CRLF, "\r\n");
        result.Replace(CODE_CR, "\r");
        result.Replace(CODE_LF, "\n");
        return result.ToString().Trim();
      }

      /// <summary>
      /// "\r\n" must be replaced before "\r" and "\n"; otherwise a CRLF pair would come out as
      /// "&lt;CR&gt;&lt;LF&gt;" instead of "&lt;CRLF&gt;". The input is trimmed first, so leading
      /// or trailing line breaks are dropped rather than encoded.
      /// </summary>
      public static string EncodeLine(string value)
      {
        if (string.IsNullOrEmpty(value)) return value;
        StringBuilder result = new StringBuilder(value.Trim());
        result.Replace("[", CODE_SECTION_BEGIN);
        result.Replace("]", CODE_SECTION_END);
        result.Replace("=", CODE_EQUALS);
        result.Replace("\r\n", CODE_CRLF);
        result.Replace("\r", CODE_CR);
        result.Replace("\n", CODE_LF);
        return result.ToString();
      }

      public static string[] ReadAllLines(string path)
      {
        if (!File.Exists(path)) return null;
        return File.ReadAllLines(path);
      }

      /// <summary>
      /// The section test runs before the comment test. A line counts as a key only if splitting on
      /// '=' leaves at least two non-empty parts, so "a=" and "=b" fall through to Comment and are
      /// ignored. Any other unrecognised text is also ignored as a comment.
      /// </summary>
      public static LineType CheckLine(string line)
      {
        if (string.IsNullOrEmpty(line)) return LineType.Empty;
        line = line.Trim();
        if (line.StartsWith("[") && line.EndsWith("]")) return LineType.Section;

        if (line.StartsWith("//") || line.StartsWith(";"))
          return LineType.Comment;

        if (line.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries).Length > 1)
          return LineType.Key;

        return LineType.Comment;
      }

      public enum LineType : byte
      {
        Section,
        Key,
        Comment,
        Empty
      }
    }
    #endregion


    /// <summary>
    /// Only entries are copied, so a section with no keys does not appear in the copy. Setting
    /// SaveOnExit here also subscribes the copy to application exit when the source had it on.
    /// </summary>
    protected internal IniFile(IniFile ini)
    {
      sections = new MyDictionary();
      Path = ini.Path;
      SaveOnExit = ini.SaveOnExit;
      DefaultValue = ini.DefaultValue;
      foreach (var section in ini.sections.Values)
        foreach (DictionaryEntry entry in section)
          EnsureSection(section.Name)[(string)entry.Key] = (string)entry.Value;
      isChanged = false;
      _loading = false;
    }

    public IniFile(string path)
      : this(path, string.Empty, false)
    { }

    /// <summary>
    /// DefaultValue is set before loading and SaveOnExit after it. A missing file leaves the
    /// sections empty but still records Path.
    /// </summary>
    public IniFile(string path, string defaultValue, bool saveOnExit)
    {
      sections = new MyDictionary();
      DefaultValue = defaultValue;
      FillContent(path);
      SaveOnExit = saveOnExit;
      isChanged = false;
      _loading = false;
    }

    protected void FillContent(string path)
    {
      Path = path;
      var lines = Encoding.ReadAllLines(path);
      if (null == lines || lines.Length < 1) return;
      ParseLines(lines);
    }

    /// <summary>
    /// Existing sections are cleared first, so parsing replaces content rather than merging with
    /// it. Repeated section headers merge into one section, and a repeated key keeps the last
    /// value.
    /// </summary>
    protected void ParseLines(string[] lines)
    {
      sections.Clear();
      string line = null;
      {
        IniSection sec = null;
        foreach (var line2 in lines)
        {
          line = line2.Trim();
          switch (Encoding.CheckLine(line))
          {
            case Encoding.LineType.Section:
              {
                // A header of "[]" is skipped without resetting sec, so the keys that follow still
                // go to the previous section.
                if (line.Length < 3) break;
                line = Encoding.DecodeLine(line.Substring(1, line.Length - 2));
                sec = EnsureSection(line);
                break;
              }

            case Encoding.LineType.Key:
              {
                // Keys that appear before any section header are dropped.
                if (null == sec) break;
                string[] items = line.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                // For "a=b=c" only "a" and "b" are kept. Decoding trims the spaces around "=" that
                // EncodeToArray writes.
                sec[Encoding.DecodeLine(items[0])] = Encoding.DecodeLine(items[1]);
                break;
              }

            case Encoding.LineType.Comment:
              break;

            case Encoding.LineType.Empty:
              break;
          }
        }
      }
    }

    private IniSection EnsureSection(string name)
    {
      if (sections.ContainsKey(name)) return sections[name];
      var sec = new IniSection(name);
      sections.Add(name, sec);
      return sec;
    }


    #region Public members
    public event ChangedEventHandler Changed;

    public MyDictionary Sections
    {
      get { return sections; }
    }

    /// <summary>
    /// Section and key are trimmed before lookup. Null, blank or missing names all yield
    /// defaultValue.
    /// </summary>
    public virtual string Get(string section, string key, string defaultValue)
    {
      if (null == section || null == key) return defaultValue;
      section = section.Trim();
      key = key.Trim();
      if (0 == section.Length || 0 == key.Length) return defaultValue;
      if (!sections.ContainsKey(section)) return defaultValue;
      if (!sections[section].ContainsKey(key)) return defaultValue;
      return sections[section][key];
    }

    public virtual void Set(string section, string key, string value)
    {
      // Passing the sentinel as the default distinguishes a missing key from a stored value, even
      // one equal to DefaultValue.
      var _oldValue = Get(section, key, _defaultInternal);
      if (_oldValue != _defaultInternal)
      {
        section = section.Trim();
        key = key.Trim();
        // For an existing key, a null or empty value deletes it. Otherwise the value is stored
        // untrimmed, unlike in the new-key branch. Changed fires even if the value is unchanged.
        if (string.IsNullOrEmpty(value))
          sections[section].Remove(key);
        else
          sections[section][key] = value;        
        OnChanged(section, key, _oldValue, value, false);
      }
      else
      {
        if (section == null || key == null || value == null) return;
        section = section.Trim();
        key = key.Trim();
        value = value.Trim();

        // A new key needs a section, key and value that are all non-blank after trimming;
        // otherwise Set does nothing and raises no event.
        if (section.Length == 0 || key.Length == 0 || value.Length == 0) return;

        if (!sections.ContainsKey(section))
        {
          var sec = new IniSection(section);
          sec[key] = value;
          sections.Add(sec.Name, sec);
          // New entries report DefaultValue as their old value with isNew set to true.
          OnChanged(section, key, DefaultValue, value, true);
        }
        else
        {
          sections[section][key] = value;
          OnChanged(section, key, DefaultValue, value, true);
        }
      }
    }

    /// <summary>
    /// A sentinel default used only by Set to detect whether a key already exists.
    /// </summary>
    private const string _defaultInternal = "1a5b9c7d3e2f6g8h4i";

    public virtual string Get(string section, string key)
    {
      return Get(section, key, DefaultValue);
    }

    public virtual string this[string section, string key, string defaultValue]
    {
      get { return Get(section, key, defaultValue); }
    }

    public virtual string this[string section, string key]
    {
      get { return Get(section, key); }
      set { Set(section, key, value); }
    }

    /// <summary>
    /// Returns false while a write or construction is in progress, when Path is empty, when there
    /// are no sections, or when the write throws. In those cases IsChanged keeps its value.
    /// </summary>
    public virtual bool Save()
    {
      if (_loading) return false;

      if (string.IsNullOrEmpty(Path)) return false;

      var lines = Encoding.EncodeToArray(this);
      if (null == lines || lines.Length < 1) return false;

      _loading = true;
      try
      {
        File.WriteAllLines(Path, lines);
        isChanged = false;
        return true;
      }
      catch
      {
        return false;
      }
      finally
      {
        _loading = false;
      }

    }

    /// <summary>
    /// The original object is left untouched. The saved copy, carrying the new Path, is returned.
    /// </summary>
    public virtual IniFile SaveAs(string path)
    {
      var result = CreateCopy(path);
      result.Save();
      return result;
    }

    public virtual IniFile CreateCopy(string path)
    {
      // The copy constructor first copies the source Path, which is then overwritten with the new
      // one.
      var result = new IniFile(this);
      result.Path = path;
      return result;
    }

    protected internal virtual void OnChanged(string section, string key, string oldValue, string newValue, bool isNew)
    {
      // The flag is set before the event is raised, so handlers already see IsChanged as true.
      isChanged = true;
      if (null != Changed) Changed(this, new ChangedEventArgs(section, key, oldValue, newValue, isNew));
    }
    #endregion

    #region Public Properties

    public virtual string Path
    {
      get { return path; }
      protected internal set { path = value; }
    }

    public virtual string DefaultValue { get; set; }

    public class IniSection : StringDictionary
    {
      protected internal IniSection(string name)
      {
        this.Name = name;
      }
      public readonly string Name;
    }

    #endregion

    #region Public subclasses

    public class ChangedEventArgs : EventArgs
    {
      public ChangedEventArgs(string section, string key, string oldValue, string newValue, bool isNew)
      {
        Section = section;
        Key = key;
        OldValue = oldValue;
        NewValue = newValue;
        IsNew = isNew;
      }
      public readonly string Section;
      public readonly string Key;
      public readonly string OldValue;
      public readonly string NewValue;
      public readonly bool IsNew;
      public override string ToString()
      {
        return string.Format("[{0}] key:{1} old:{2} new:{3}", Section, Key, OldValue, NewValue);
      }
    }
    public delegate void ChangedEventHandler(IniFile sender, ChangedEventArgs e);
    #endregion


    public bool IsChanged
    {
      get { return isChanged; }
    }

    public bool SaveOnExit
    {
      get { return saveOnExit; }
      set
      {
        // Unsubscribing first keeps repeated assignments of true from attaching the handler more
        // than once.
        Application.ApplicationExit -= Application_ApplicationExit;
        saveOnExit = value;
        if (!value) return;
        Application.ApplicationExit += Application_ApplicationExit;
      }
    }
    void Application_ApplicationExit(object sender, EventArgs e)
    {
      // The handler detaches itself before saving, so the content is saved at most once on exit.
      Application.ApplicationExit -= Application_ApplicationExit;
      Save();
    }

    protected IniFile.MyDictionary sections = null;
    private bool saveOnExit = false;
    private bool isChanged = false;
    /// <summary>
    /// Starts as true so that Save is refused until a constructor has finished.
    /// </summary>
    private bool _loading = true;
    private string path;

    public override string ToString()
    {
      return Path;
    }
  }
}
