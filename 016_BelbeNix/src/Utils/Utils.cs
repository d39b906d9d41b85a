/*
 * Gathers static helpers used across the application. They cover event argument types, message-box
 * wrappers, reversible escaping of text into valid Windows file names, a per-user data folder,
 * recursive directory copying and numbered copy names. They also cover registry-read preferences
 * and reflection-driven serialization, in which each class of a hierarchy writes its own fields
 * plus a per-class version number. The string helpers handle acronyms, casing, escaped splitting
 * and short number formats. There is also a time-zone conversion through registry data and a Win32
 * call, compact date strings, and a cursor over the children of one XML element. MakeValidFileName
 * and FileNameToText form an encode/decode pair, and MakeName depends on the decoding.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;

namespace BelbeNix.Utils
{
    #region Event Arguments

    /// <summary>
    /// Wraps an exception for an event. Handled starts false and is the only member that can
    /// change, so handlers report back through it.
    /// </summary>
    public class ExceptionEventArgs : EventArgs
    {
        private Exception _exception;
        private bool _handled;

        public Exception Exception
        {
            get { return _exception; }
        }

        public bool Handled
        {
            get { return _handled; }
            set { _handled = value; }
        }

        public ExceptionEventArgs(Exception exception)
        {
            _exception = exception;
            _handled = false;
        }
    }

    public class DummyException:ApplicationException {}

    /// <summary>
    /// The private constructor leaves only static wrappers. Each one fixes the buttons and icon for
    /// one kind of message box and returns the user's choice.
    /// </summary>
    public class MessageHelper
    {
        private MessageHelper() {}
        public static DialogResult ShowInformationMessage(string message, string caption)
        {
            return MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        public static DialogResult ShowWarningMessage(string message, string caption)
        {
            return MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        public static DialogResult ShowConfirmMessage(string message, string caption)
        {
            return MessageBox.Show(message, caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
        }
        /// <summary>
        /// Despite the name, this offers Yes, No and Cancel, so callers also receive
        /// DialogResult.Cancel.
        /// </summary>
        public static DialogResult ShowYesNoMessage(string message, string caption)
        {
            return MessageBox.Show(message, caption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
        }
    }

    #endregion

    /// <summary>
    /// This class contains helper functions for handling paths
    /// </summary>
    public sealed class Path
    {
        /// <summary>
        /// The private constructor makes this a static helper class. System.IO.Path is written in
        /// full throughout because this class is itself named Path.
        /// </summary>
        private Path() {}


        /// <summary>
        /// These characters are refused in file names in addition to the system's invalid path
        /// characters. They are both directory separators, the path-list separator, the volume
        /// separator and the two wildcards. MakeValidFileName escapes the same set.
        /// </summary>
        private static char[] SysChars = new char[]{
            System.IO.Path.AltDirectorySeparatorChar,   // '/'
            System.IO.Path.DirectorySeparatorChar,      // '\\'
            System.IO.Path.PathSeparator,               // ';'
            System.IO.Path.VolumeSeparatorChar,         // ':'
            '*',
            '?'
        };

        /// <summary>
        /// Checks whether a file name is valid
        /// </summary>
        /// <param name="fileName">Raw file name</param>
        /// <param name="hasExtension">Whether the raw file name includes extension</param>
        /// <returns>Boolean to indicate whether file name is valid</returns>
        public static bool IsFileNameValid(string fileName, bool hasExtension)
        {
            // The checks run from cheapest to most specific. Null, blank and names containing any
            // invalid or separator character fail before the reserved-name tests.
            if (fileName==null)
                return false;
            if (fileName.Trim().Length==0)
                return false;
            if (fileName.IndexOfAny(System.IO.Path.GetInvalidPathChars()) != -1)
                return false;
            if (fileName.IndexOfAny(SysChars) != -1)
                return false;

            // With an extension, only the part before it is tested. So "CON.txt" is refused just
            // like "CON", and ".txt" fails as an empty name.
            string name = hasExtension ? System.IO.Path.GetFileNameWithoutExtension (fileName) : fileName;

            // File name cannot be empty
            if(name==null || name.Length==0)
                return false;

            string upper = name.ToUpper();
            // File name cannot be reserved name AUX, PRN, NUL or CON
            if (upper == "AUX" || upper == "PRN" ||
                upper == "NUL" || upper == "CON")
                return false;

            // Only a device prefix followed by exactly one digit is reserved. "COM1" and "lpt9"
            // fail, while "COM10" and "COMX" pass.
            if (upper.StartsWith("LPT") || upper.StartsWith("COM"))
            {
                if (name.Length == 4 && char.IsDigit(name, 3))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Makes a raw file name a valid file name by replacing bad character.
        /// If the name cannot be fixed, it returns "Untitled"
        /// </summary>
        /// <param name="fileName">The raw file name</param>
        /// <param name="hasExtension">Whether the raw file name includes extension</param>
        /// <returns>A valid file name</returns>
        /// <remarks>
        /// There is no guarantee that after replacement, the file name length is
        /// still OK or the name is unique
        /// </remarks>
        public static string MakeValidFileName(string fileName, bool hasExtension)
        {
            // Null or blank input has nothing to escape, so a fixed placeholder name is returned.
            if (fileName==null || fileName.Trim().Length==0)
                return "Untitled";

            // Replace underscores by double underscores, so we can differentiate
            // between reserved characters and ordinary characters in the file name
            fileName = fileName.Replace("_", "__");
            // Each bad character becomes an underscore plus its code in two hex digits. For
            // example, '/' becomes "_2F" and "a/b_c" becomes "a_2Fb__c". FileNameToText reverses
            // this.
            foreach (char c in System.IO.Path.InvalidPathChars)
                fileName = fileName.Replace(new string(c, 1), "_" + ((int)c).ToString("X2"));
            foreach (char c in SysChars)
                fileName = fileName.Replace(new string(c, 1), "_" + ((int)c).ToString("X2"));

            string name = hasExtension ? System.IO.Path.GetFileNameWithoutExtension(fileName) : fileName;
            // org keeps the escaped name before the reserved-name handling. The result is rebuilt
            // below only if that handling changes the name.
            string org = name;
            string upper = name.ToUpper();
            string ext = hasExtension ? System.IO.Path.GetExtension(fileName) : ".";
            
            // File name cannot be empty
            if(name.Length==0) name = "Untitled";

            // File name cannot be reserved name AUX, PRN, NUL or CON
            if (upper == "AUX" || upper == "PRN" ||
                upper == "NUL" || upper == "CON")
                name += "_Z";

            // This is matched on the name as given, so "COM1" becomes "COM1_Z" while "com1" is
            // left unchanged.
            if (name.StartsWith("LPT") || name.StartsWith("COM"))
            {
                if (name.Length == 4 && char.IsDigit(name, 3))
                    name += "_Z";
            }
            
            // The name changes only by becoming "Untitled" or by gaining a "_Z" suffix, and then
            // the extension is put back. For example, "CON.txt" gives "CON_Z.txt" and ".txt" gives
            // "Untitled.txt". Otherwise the escaped input is returned whole.
            if (name != org)
            {
                if( hasExtension && ext!=null && ext.Length>0)
                    fileName = name + ext;
                else
                    fileName = name;
            }
            
            return fileName;
        }

        /// <summary>
        /// Returns a valid filename based on the raw filename passed in
        /// </summary>
        /// <param name="text">the raw filename</param>
        /// <returns>A valid filename</returns>
        public static string TextToFileName(string text)
        {
            // The text is escaped as a whole name, so any dot in it counts as part of the name
            // rather than as an extension separator.
            return MakeValidFileName(text, false);
        }

        /// <summary>
        /// Converts a file name back to text
        /// </summary>
        /// <param name="fileName">A valid file name</param>
        /// <returns>The original raw file name</returns>
        public static string FileNameToText(string fileName)
        {
            // The reserved-name suffix is undone first: "CON_Z" gives "CON" and "COM1_Z" gives
            // "COM1". Other names ending in "_Z" fall through to the general decoding.
            if (fileName.EndsWith("_Z"))
            {
                if (fileName == "AUX_Z" || fileName == "PRN_Z" ||
                    fileName == "NUL_Z" || fileName == "CON_Z")
                    return fileName.Substring(0, 3);

                if (fileName.Length == 6)
                {
                    if (fileName.StartsWith("LPT") || fileName.StartsWith("COM"))
                        return fileName.Substring(0, 4);
                }
            }

            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < fileName.Length; i++)
            {
                char c = fileName[i];

                if (c != '_')
                {
                    builder.Append(c);
                    continue;
                }
                else
                {
                    // A single underscore at the very end is dropped.
                    if (i + 1 >= fileName.Length)
                        continue;

                    // A doubled underscore decodes to one underscore, so "a__b" gives "a_b".
                    if (fileName[i + 1] == '_')
                    {
                        builder.Append("_");
                        i++;
                        continue;
                    }

                    // If an underscore has only one character after it, the underscore is dropped
                    // and the next pass keeps that character.
                    if (i + 2 >= fileName.Length)
                        continue;

                    // Two hex digits after an underscore give back the escaped character, so "_2F"
                    // gives '/'. If the two characters are not hex, the parse fails, the
                    // underscore is dropped, and the following iterations copy the two characters
                    // as ordinary text.
                    string substr = fileName.Substring(i + 1, 2);
                    try
                    {
                        char r = (char) int.Parse(substr, NumberStyles.HexNumber);
                        builder.Append(r);
                        i += 2;
                    }
                    catch { }

                } // end-if-else
            }

            return builder.ToString();
        }

        /// <summary>
        /// The path is built on first access as ApplicationData\CompanyName\ProductName and then
        /// cached. The null check is repeated inside the lock so the path is built and the folder
        /// created only once, while later reads skip the lock.
        /// </summary>
        public static string UserAppDataPath
        {
            get
            {
                if (_userAppDataPath == null)
                {
                    lock (typeof(Path))
                    {
                        if (_userAppDataPath == null)
                        {
                            string path =
                                System.IO.Path.Combine(
                                System.IO.Path.Combine(
                                System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
                                System.Windows.Forms.Application.CompanyName),
                                System.Windows.Forms.Application.ProductName);

                            // The folder is created here so callers can write into the returned
                            // path straight away.
                            if (!Directory.Exists(path))
                                Directory.CreateDirectory(path);

                            _userAppDataPath = path;
                        }
                    }
                }

                return _userAppDataPath;
            }
        }

        private static string _userAppDataPath = null;

        #region Directory & File
        
        /// <summary>
        /// Copies the directory
        /// </summary>
        /// <param name="Src">Src path</param>
        /// <param name="Dst">Dst path</param>
        public static void CopyDirectory( string Src, string Dst)
        {
            // Dst must not be empty. A trailing separator is added so child names can be appended
            // directly.
            if( Dst[Dst.Length - 1] != System.IO.Path.DirectorySeparatorChar )
                Dst += System.IO.Path.DirectorySeparatorChar;
            if( !Directory.Exists( Dst ) )
                Directory.CreateDirectory( Dst );
            // Subfolders are copied by recursion. Files overwrite any existing file of the same
            // name in the destination.
            foreach( string s in  Directory.GetFileSystemEntries( Src ) )
            {
                if (Directory.Exists(s))
                {
                    CopyDirectory(s, Dst + System.IO.Path.GetFileName(s));
                }
                else
                {
                    File.Copy(s, Dst + System.IO.Path.GetFileName(s), true);
                }
            }
        }

        #endregion

        #region MakeName

        /// <summary>
        /// Makes a name so that it doesn't conflict with other existing names
        /// </summary>
        /// <param name="name">The name to be checked</param>
        /// <param name="existingPaths">A list of existing path names</param>
        /// <returns>A conflict-free name</returns>
        public static string MakeName(string name, string[] existingPaths)
        {
            // copyCount ends up as the highest n seen among "name (n)" entries, and at least 1
            // when the plain name exists.
            int copyCount = 0;
            string copyPattern = name + " (";
            string copyPatternEnd = ")";
            bool nameExists = false;

            foreach(string path in existingPaths)
            {
                // Existing paths are decoded with FileNameToText so they compare against the raw
                // text. For example, "a__b.xml" matches the name "a_b".
                string existingName = Path.FileNameToText(System.IO.Path.GetFileNameWithoutExtension(path));
                if (existingName == name)
                {
                    nameExists = true;
                    if (copyCount == 0)
                        copyCount = 1;
                }
                // A suffix that is not a whole integer, such as "name (copy)", makes int.Parse
                // fail and is ignored.
                if (existingName.StartsWith(copyPattern) && existingName.EndsWith(copyPatternEnd))
                {
                    string copyNumber = existingName.Substring(copyPattern.Length, existingName.Length - copyPattern.Length - copyPatternEnd.Length);
                    try
                    {
                        int num = int.Parse(copyNumber);
                        if (num > copyCount)
                            copyCount = num;
                    }
                    catch (Exception)
                    {}
                }
            }

            // A new name is produced only when the plain name is taken. With "Report.xml" and
            // "Report (2).xml" the result is "Report (3)", but with only "Report (2).xml" it stays
            // "Report".
            if (copyCount == 0 || !nameExists)
                return name;
            else
                return copyPattern + (copyCount+1) + copyPatternEnd;
        }
        #endregion Make name
    }

    /// <summary>
    /// This class handles misc user preferences
    /// </summary>
    public class Preferences
    {
        private const string userRoot = "HKEY_CURRENT_USER";
        private const string localRoot = "HKEY_LOCAL_MACHINE";
        private const string subkey = "SOFTWARE\\CydeTo";

        static Preferences()
        {
        }

        private static string _appName;
        /// <summary>
        /// It defaults lazily to the product name and can be replaced through the setter.
        /// BackupManager uses it as its message-box caption.
        /// </summary>
        public static string AppName
        {
            get
            {
                if (_appName == null)
                    _appName = System.Windows.Forms.Application.ProductName;

                return _appName;
            }
            set
            {
                _appName = value;
            }
        }

        /// <summary>
        /// This is true only when the stored value's text is exactly "1". A missing key or value
        /// yields the "DoesNotExist" fallback and therefore false.
        /// </summary>
        public static bool RememberToolbar
        {
            get
            {
                return
                    getRegistryKey(userRoot + @"\" + subkey + @"\BullCharts", "RememberToolbarLayout") == "1" ?
                    true : false;
            }
        }

        /// <summary>
        /// Returns the value's text, or "DoesNotExist" when the value name is absent. If the key
        /// itself is missing, Registry.GetValue returns null, ToString throws, and the catch
        /// returns the same fallback.
        /// </summary>
        public static string getRegistryKey(string key, string valueName)
        {
            try
            {
                return Microsoft.Win32.Registry.GetValue(key, valueName, "DoesNotExist").ToString();
            }
            catch
            { }

            return "DoesNotExist";
        }
    }
     


    #region Misc

    /// <summary>
    /// Reports progress as a count against an upper bound. The shorter constructors default the
    /// bound to 100 and the message to null.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        private int _current;
        private int _upperBound;
        private string _message;

        public ProgressEventArgs(int current):this(current, 100){}
        public ProgressEventArgs(int current, int upperBound) : this(current, upperBound, null) {}
        public ProgressEventArgs(int current, int upperBound, string message)
        {
            _current = current;
            _upperBound = upperBound;
            _message = message;
        }

        public string Message
        {
            get { return _message; }
        }

        public int Current
        {
            get { return _current; }
        }

        public int UpperBound
        {
            get { return _upperBound; }
        }
    }

    /// <summary>
    /// Helpers for ISerializable implementations. A class passes its own type as callerType, so
    /// only the fields it declares, and optionally its ancestors' fields, are written to or read
    /// from the SerializationInfo.
    /// </summary>
    public sealed class Serialization
    {
        private Serialization() { }

        // We don't serialize known property objects

        public static void Serialize(object obj, SerializationInfo info, StreamingContext context, Type callerType)
        {
            Serialize(obj, info, context, callerType, null);
        }
        public static void Serialize(object obj, SerializationInfo info, StreamingContext context, Type callerType, bool includeBase)
        {
            Serialize(obj, info, context, callerType, includeBase, null);
        }
        /// <summary>
        /// includeBase is chosen automatically. If the caller's base class implements
        /// ISerializable, the base writes its own fields, so they are left out here. Otherwise this
        /// class writes them too.
        /// </summary>
        public static void Serialize(object obj, SerializationInfo info, StreamingContext context, Type callerType, string[] skipMembers)
        {
            bool serializing = typeof(ISerializable).IsAssignableFrom(callerType.BaseType);
            Serialize(obj, info, context, callerType, !serializing, skipMembers);
        }
        
        public static void Serialize(object obj, SerializationInfo info, StreamingContext context, Type callerType, bool includeBase, string[] skipMembers)
        {
            // Two guards apply: the object must be a callerType, and a base that serializes itself
            // must not have its fields written a second time from the child.
            if (!callerType.IsInstanceOfType(obj))
                throw new SerializationException("Object being serialized is not an instance of caller type.");
            if (includeBase && typeof(ISerializable).IsAssignableFrom(callerType.BaseType))
                throw new SerializationException("Base implements ISerializable. Must not serialize base from child.");

            // Members are taken from the runtime type, which may be a subclass of callerType, so
            // the loop filters them by declaring type.
            MemberInfo[] members = FormatterServices.GetSerializableMembers(obj.GetType(), context);
            object[] members_data = FormatterServices.GetObjectData(obj, members);

            for (int i=0;i<members.Length;i++)
            {
                FieldInfo finfo = (FieldInfo) members[i];
                Type memberOwner = finfo.DeclaringType;
                
                // Fields declared in subclasses of callerType fail this test and are left for
                // those classes to write.
                if( !memberOwner.IsAssignableFrom(callerType) )
                    continue; // Dont serialize non-inherited members of reflectedType

                if( memberOwner != finfo.ReflectedType)
                    continue; // Don't serialize same fields more than once

                string memberName = members[i].Name;

                // Fields declared by callerType are written unless skipped. Fields of ancestors
                // are written only when includeBase is true.
                if (memberOwner == callerType || includeBase)
                {
                    if (skipMembers == null)
                    {
                        info.AddValue(memberName, members_data[i]);
                    }
                    else
                    {
                        // A field is left out when its name equals an entry in skipMembers or ends
                        // with '+' followed by that entry. Every other field is written.
                        bool skip = true;
                        foreach (string skipMember in skipMembers)
                            if (memberName == skipMember || memberName.EndsWith("+" + skipMember))
                                skip = false;
                        
                        if (skip)
                            info.AddValue(memberName, members_data[i]);
                    }
                }
                // else, is base class member, don't serialize
            }

        }

        /// <summary>
        /// Uses the same rule as the matching Serialize overload to choose includeBase, so data
        /// written by that overload is read back under the same choice.
        /// </summary>
        public static bool DeSerialize(object obj, SerializationInfo info, StreamingContext context, Type callerType)
        {
            bool serializing = typeof(ISerializable).IsAssignableFrom(callerType.BaseType);
            return DeSerialize(obj, info, context, callerType, !serializing);
        }

        /// <summary>
        /// Scans every stored entry so that a missing name yields false instead of the exception
        /// that GetValue throws.
        /// </summary>
        public static bool valueExists(SerializationInfo info, string valueName)
        {
            SerializationInfoEnumerator enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Name == valueName)
                    return true;
            }
            return false;
        }

        public static bool DeSerialize(object obj, SerializationInfo info, StreamingContext context, Type callerType, bool includeBase)
        {
            if (includeBase && typeof(ISerializable).IsAssignableFrom(callerType.BaseType))
                throw new SerializationException("Base implements ISerializable. Must not deserialize base from child.");

            MemberInfo[] members = FormatterServices.GetSerializableMembers(obj.GetType(), context);

            bool result = true; // We can't return a result because sometimes we don't have all the data
          
            for (int i=0;i<members.Length;i++)
            {
                FieldInfo finfo = (FieldInfo) members[i];
                Type memberOwner = finfo.DeclaringType;

                try
                {
                    if (valueExists(info, finfo.Name))
                    {
                        info.GetValue(finfo.Name, typeof (object));
                    }
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }
                
                // These are the same declaring-type filters that Serialize uses. Fields excluded
                // by them keep their current values.
                if( !memberOwner.IsAssignableFrom(callerType) )
                    continue; // Dont serialize non-inherited members of reflectedType

                if( memberOwner != finfo.ReflectedType)
                    continue; // Don't serialize same fields more than once

                if( memberOwner != callerType && !includeBase)
                    continue; // is base class member, don't serialize

                try
                {
                    // A field is set only when the stored value fits its type, and a stored null
                    // counts as not fitting. A missing name or a mismatched type leaves the field
                    // unchanged and makes the result false, while the loop continues with the
                    // remaining fields.
                    object memberVal = info.GetValue(finfo.Name, typeof (object));
                    if (finfo.FieldType.IsInstanceOfType(memberVal))
                    {
                        finfo.SetValue(obj, memberVal);
                    }
                    else
                        result = false;
                } catch {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Writes every serializable field of the runtime type under its plain name, without
        /// filtering by class. A field named "ver" is refused.
        /// </summary>
        public static void Serialize(object obj, SerializationInfo info, StreamingContext context)
        {
            MemberInfo[] members = FormatterServices.GetSerializableMembers(obj.GetType(), context);
            object[] members_data = FormatterServices.GetObjectData(obj, members);

            for (int i=0;i<members.Length;i++)
            {
                if (members[i].Name == "ver")
                    throw new SerializationException("Member may not be called 'ver'.");
                info.AddValue(members[i].Name, members_data[i]);
            }
        }
        /// <summary>
        /// Each field is read with its declared type, so the stored value goes through the info's
        /// converter. A field that cannot be read keeps its current value and makes the result
        /// false, and the remaining fields are still tried.
        /// </summary>
        public static bool DeSerialize(object obj, SerializationInfo info, StreamingContext context)
        {
            MemberInfo[] members = FormatterServices.GetSerializableMembers(obj.GetType(), context);

            bool result = true; // We can't return a result because sometimes we don't have all the data
          
            for (int i=0;i<members.Length;i++)
            {
                FieldInfo finfo = (FieldInfo) members[i];
                try {
                            finfo.SetValue(obj, info.GetValue(finfo.Name, finfo.FieldType) );
                } catch {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the number a class stored with SetVersion, and data written without one gives 0.
        /// The key includes the type's short name, such as "__ver_Chart", so each class in a
        /// hierarchy keeps its own number.
        /// </summary>
        public static int GetVersion(SerializationInfo info, Type callerType)
        {
            try {
                return info.GetInt32("__ver_" + callerType.Name);
            } catch {
                return 0;
            }
        }

        public static void SetVersion(SerializationInfo info, int version, Type callerType)
        {
            info.AddValue("__ver_" + callerType.Name, version);
        }
    }

    public sealed class StringTools
    {
        private StringTools() {}

        #region Acronym

        /// <summary>
        /// Apostrophes are removed first. A single word is then kept if it is no longer than
        /// thresLength, and otherwise cut to its first three characters.
        /// </summary>
        public static string MakeAcronym(string raw, int thresLength)
		{
            string cleaned = raw.Trim().Replace("'", "");
			
			if( cleaned.IndexOf(' ') == -1 )
			{
				if( cleaned.Length <= thresLength )
					return cleaned;
				else
					return cleaned.Substring(0, 3);
			}
			
            string acronym = "";
			// True when the text has any lower-case letter. In that case capital letters inside a
			// word are kept, e.g. "BrariBex Data" gives "BCD". In all-caps text only the first
			// letter of each word counts.
			bool hasUpperCase = cleaned != cleaned.ToUpper();
			bool prevIsLetter = false;
			for(int i=0;i<cleaned.Length;i++)
			{
                char c = cleaned[i];
				bool isUpper = 'A' <= c && c <= 'Z';
				bool isLetter = isUpper || ('a' <= c && c <= 'z');

				// Trace with mixed case: "MacDonald Foods 2" gives "MDF2". The inner capital D is
				// kept, spaces are dropped, and other non-letters such as digits or dashes are
				// copied. In all-caps text, "ABC CORP" gives "AC".
				if ((prevIsLetter && isLetter) || c == ' ') // Skip further letters in same prefix & prefix separaters
				{
					if (!isUpper || !hasUpperCase)
					{
						prevIsLetter = isLetter;
						continue;
					}
				}

				acronym += c.ToString();

				prevIsLetter = isLetter;
			}
			
			return acronym.ToUpper();
		}

        /// <summary>
        /// Takes the first letter of each run that follows a non-alphanumeric character, plus every
        /// digit. For example, "abc-def 12x" gives "AD12", because a letter directly after a digit
        /// is not taken.
        /// </summary>
        public static string MakeTinyAcronym(string raw)
        {
            string acronym = "";

            raw = raw.ToUpper(); // Convert to upper case since we can't change acronym to uppercase before returning
            
            bool insertNext = true;
            for (int i = 0; i < raw.Length; i++)
            {
                char c = raw[i];
                if ((insertNext && char.IsLetter(c))
                    || char.IsDigit(c))
                {
                    acronym += c.ToString();
                    insertNext = false;
                    continue;
                }

                insertNext = !char.IsLetterOrDigit(c);
            }

            return acronym;
        }

        #endregion

        public static string NiceCase(string raw)
		{
			return NiceCase(raw, null);
		}
        /// <summary>
        /// Title-cases each word, but a word with no vowel, counting Y as a vowel, stays in upper
        /// case as an acronym, so "BHP BILLITON LTD" gives "BHP Billiton Ltd". LTD and GRP are
        /// exempt from the acronym rule. ASX and a word equal to the first three characters of
        /// symbol also stay in upper case.
        /// </summary>
        public static string NiceCase(string raw, string symbol)
        {
            // A symbol shorter than three characters is ignored, and a longer one is cut to three.
            // So "BHPX" matches the word "BHP".
            if (symbol != null && symbol.Length < 3)
                symbol = null;
            if (symbol!=null)
                symbol = symbol.Substring(0, 3);

            raw = raw.ToUpper();
            StringBuilder converted = new StringBuilder();
            StringBuilder word = new StringBuilder();

            bool isFirstLetter = true;

            foreach(char c in raw)
            {
                // Apostrophes count as letters, so "O'NEIL" stays one word and becomes "O'neil".
                if (char.IsLetter(c) || c == '\'')
                {
                    // The flag is cleared by the word's first vowel and set again after each word,
                    // so it is still true at the end of a word only if the word had no vowel.
                    if (isFirstLetter)
                    {
                        switch (c)
                        {
                            case 'A': // drop through
                            case 'E':
                            case 'I':
                            case 'O':
                            case 'U':
                            case 'Y':
                                isFirstLetter = false;
                                break;
                            default:
                                break;
                        }
                    }
                    // does nothing about end -s etc
                    if (word.Length == 0)
                        word.Append(c);
                    else
                        word.Append(new string(c, 1).ToLower());
                }
                else
                {
                    if (word.Length != 0)
                    {
                        string w = word.ToString();
                        string upper = w.ToUpper();

                        if (isFirstLetter && upper != "LTD" && upper != "GRP")
                            w = upper; // acronym
                        else if (upper == "ASX" || upper == symbol)
                            w = upper;

                        // Removing w.Length characters empties the builder, because w has the same
                        // length as its contents.
                        word.Remove(0, w.Length);
                        converted.Append(w);
                        isFirstLetter = true;
                    }

                    // Non-letters end the current word and are copied through unchanged.
                    converted.Append(c);
                }
            }

            // Last word
            if (word.Length != 0)
            {
                // The last word has no separator after it, so it is finished here with the same
                // rules.
                string w = word.ToString();
                string upper = w.ToUpper();

                if (isFirstLetter && upper != "LTD" && upper != "GRP")
                    w = upper; // acronym
                else if (upper == "ASX" || upper == symbol)
                    w = upper;

                word.Remove(0, w.Length);
                converted.Append(w);
                isFirstLetter = true;
            }

            return converted.ToString();
        }

		/// <summary>
		/// Null and DBNull both give null, strings are returned unchanged, and any other value uses
		/// its own ToString.
		/// </summary>
		public static string ToString(object o) 
		{
			if (o != null && !(o is string)) 
			{
				if (!o.Equals(System.DBNull.Value))
					return o.ToString();
				return null;
			}
			return (string)o;
		}

        /// <summary>
        /// Works like ToString but turns null and DBNull into an empty string.
        /// </summary>
        public static string ToStringNoNull(object o)
        {
            string s = ToString(o);
            if (s != null)
                return s;
            return "";
        }

        /// <summary>
        /// Splits the given string value on the splitter char.
        /// This split uses the delim value to create a string literal.
        /// When the delim char is encountered it escapes all the following characters.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="splitter"></param>
        /// <param name="delim"></param>
        /// <returns></returns>
        public static string[] Split(string value, char splitter, char delim)
        {
            // Example with splitter ',' and delim '\': a\,b,,c gives "a,b", then an empty item,
            // then "c".
            if(value==null)
                throw new ArgumentNullException("value");
            if( splitter == delim )
                throw new ArgumentException("Splitter and delim must be different.");
                
            ArrayList list = new ArrayList();
            StringBuilder item = new StringBuilder();

            bool literal = false;
            for( int i=0; i < value.Length; i++ )
            {
                char c = value[i];
                // The delim escapes only the single next character, which is appended as ordinary
                // text even if it is the splitter or the delim. A delim at the very end is
                // dropped.
                if (!literal)
                {
                    if (c == splitter)
                    {
                        list.Add(item.ToString());
                        item.Length = 0;
                        continue;
                    }
                    else if (c == delim)
                    {
                        literal = true;
                        continue;
                    }
                }

                item.Append(c);
                literal = false;
            }

            // The text after the last splitter is always added. So an empty input gives one empty
            // item, and n unescaped splitters give n+1 items.
            list.Add(item.ToString());
            return (string[])list.ToArray(typeof(string));
        }

        /// <summary>
        /// Returns a well formatted string of a number
        /// </summary>
        /// <param name="val">The number. 1234567</param>
        /// <returns>The formatted string "1.23M"</returns>
        public static string FormatNumber(double val)
        {
            // NaN makes Log10 return NaN, and the int cast of that gives an undefined exponent;
            // zero is given exponent 0.
            int exponent = val == 0 ? 0 : (int) System.Math.Floor(Math.Log10(Math.Abs(val)));
            // The 3000 offset keeps the dividend positive, so integer division rounds down instead
            // of toward zero. Exponent 6 gives order 2, and exponents -1 and -3 both give 2999/3 -
            // 1000 and 2997/3 - 1000, which is -1.
            int order = (3000 + exponent)/3 - 1000; // divide 3, round to integer, taking care of negative exponents
            // Values of 10^12 and above stay at order 3 and are shown in billions with no
            // decimals.
            if (order > 3)
                order = 3; // Else causes overfloat in Pow()

            double range = Math.Pow(10, 3 * order);

            double feasibleVal = val/range;

            // After scaling, reminder is the number of digits before the decimal point minus one,
            // normally 0 to 2. The format below shows one decimal fewer for each step, so about
            // four significant digits remain.
            int reminder = exponent - order*3;

            // Round off till 0.01 precision
            if (order < -2)
                reminder++;

            string number = "";
            // Examples with '.' as the decimal separator: 1234567 has exponent 6, order 2 and
            // reminder 0, and gives "1.235M". 45678 has order 1 and reminder 1, and gives
            // "45.68k".
            switch (reminder)
            {
                case 0:
                    number = feasibleVal.ToString("N3");
                    break;
                case 1:
                    number = feasibleVal.ToString("N2");
                    break;
                case 2:
                    number = feasibleVal.ToString("N1");
                    break;
                case 3:
                default:
                    number = feasibleVal.ToString("N0");
                    break;
            }

            // Positive values between 99 and 999 get two decimals, so 123.456 gives "123.46"
            // instead of the N1 form.
            if (val < 999 && val > 99)
                number = feasibleVal.ToString("N2");

            switch (order)
            {
                case 1:
                    number += "k";
                    break;
                case 2:
                    number += "M";
                    break;
                case 3:
                    number += "B";
                    break;
                // Order -1 covers values from 0.001 up to 1. It replaces the scaled text with the
                // raw value to four decimals, so 0.005 gives "0.0050".
                case -1:
                    number = val.ToString("N4");
                    break;
                // Order -2 scales by a million, so 0.000005 gives "5.000μ".
                case -2:
                    number += "μ";
                    break;

            }

            // Below that, the scaled value gets one decimal fewer and an exponent suffix. For
            // example, 5e-9 has order -3 and gives "5.00e-9".
            if (order < -2)
            {
                number += "e" + (3*order);
            }  
            
            return number;
        }
    }
    #endregion
    #region TimeZone
    /// <summary>
    /// This class is used to get the date and time for the local timezone or calculate a date and 
    /// time for the specified timezone.
    /// </summary>
    public sealed class TimeZone
    {
        private TimeZone() {}

        #region Unsafe codes

        /// <summary>
        /// This Win32 call converts a UTC SYSTEMTIME to local time in the zone described by the
        /// TIME_ZONE_INFORMATION, including that zone's daylight-saving rules.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError=true)]
        static extern bool SystemTimeToTzSpecificLocalTime(
            [In] ref TIME_ZONE_INFORMATION lpTimeZoneInformation,
            [In] ref SYSTEMTIME lpUniversalTime,
            out SYSTEMTIME lpLocalTime);
        
        #endregion

        /// <summary>
        /// Returns the local Sydney (Australian Eastern Standard Time) time before AM or PM (e.g. 
        /// 9:30 am)
        /// </summary>
        public static DateTime GetSydneyTime()
        {
            try
            {
                // When the machine already uses that zone, its clock is returned directly. Any
                // exception from the conversion is swallowed, and the local clock is returned
                // instead.
                if (System.TimeZone.CurrentTimeZone.StandardName == "AUS Eastern Standard Time")
                    return System.DateTime.Now;
                else
                    return ConvertLocalToSydneyTime(System.DateTime.Now);
            }
            catch {}

            return System.DateTime.Now;
        }

        /// <summary>
        /// Converts the specified DateTime to the Sydney (AEST) time.
        /// </summary>
        public static DateTime ConvertLocalToSydneyTime(DateTime dateTime)
        {
            return ConvertLocalToTimeZone(dateTime, "AUS Eastern Standard Time");
        }

        /// <summary>
        /// Looks up the zone by its key name under the Time Zones key in HKEY_LOCAL_MACHINE and
        /// reads its binary "TZI" value into the struct type TZI. The Win32 call then applies that
        /// zone's bias and daylight rules to the UTC form of dateTime.
        /// </summary>
        public static DateTime ConvertLocalToTimeZone(DateTime dateTime, string timeZone)
        {
            Type type = typeof(TZI);

            /*
             * Get the local registry settings based on the timezone specified.
             */
            const string timeZoneInformationPath =
                @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Time Zones\";
            Microsoft.Win32.RegistryKey hklm = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
                timeZoneInformationPath);
            // A missing Time Zones key or zone key throws before the try block, so these specific
            // messages reach the caller. Later failures are replaced by the generic message at the
            // end.
            if (hklm == null)
            {
                throw new ApplicationException(
                    "Could not find Time Zone information. Requires Windows NT, XP or better.");
            }


            byte[] reg;
            TZI tzi;
            Microsoft.Win32.RegistryKey key = hklm.OpenSubKey(timeZone);
            if (key == null)
            {
                throw new ApplicationException(
                    "The time zone " + timeZone + " could not be found in the registry.");
            }

            try
            {
                try 
                {
                    int size = System.Runtime.InteropServices.Marshal.SizeOf(type);
                    reg = key.GetValue("TZI") as byte[];
                }
                finally
                {
                    // The key is closed as soon as the raw bytes have been read, even if reading
                    // fails.
                    key.Close();
                }

                // The byte array is pinned so its address stays fixed while PtrToStructure copies
                // it into the struct. The handle is freed whether or not the copy succeeds.
                System.Runtime.InteropServices.GCHandle handle = 
                    System.Runtime.InteropServices.GCHandle.Alloc(
                    reg, System.Runtime.InteropServices.GCHandleType.Pinned);
                try
                {
                    IntPtr buffer = handle.AddrOfPinnedObject();
                    tzi = (TZI) System.Runtime.InteropServices.Marshal.PtrToStructure(buffer, type);
                }
                finally
                {
                    handle.Free();
                }


                // dateTime is treated as local time and converted to UTC, because the Win32 call
                // expects a universal time.
                DateTime today = dateTime.ToUniversalTime();

                SYSTEMTIME universal;
                universal.wYear = (short)today.Year; 
                universal.wMonth = (short) today.Month;
                universal.wDayOfWeek = (short) today.DayOfWeek;
                universal.wDay = (short) today.Day;
                universal.wHour = (short) today.Hour;
                universal.wMinute = (short) today.Minute;
                universal.wSecond = (short) today.Second;
                universal.wMilliseconds = (short) today.Millisecond;

                SYSTEMTIME local;
                local.wYear = (short)today.Year;
                local.wMonth = (short)today.Month;
                local.wDayOfWeek = (short)today.DayOfWeek;
                local.wDay = (short)today.Day;
                local.wHour = (short)today.Hour;
                local.wMinute = (short)today.Minute;
                local.wSecond = (short)today.Second;
                local.wMilliseconds = (short)today.Millisecond;

                // The conversion uses only the biases and transition dates. The name fields are
                // filled with zeroed 64-byte arrays.
                TIME_ZONE_INFORMATION t;
                t.Bias = tzi.Bias;
                t.StandardBias = tzi.StandardBias;
                t.DaylightBias = tzi.DaylightBias;
                t.StandardDate = tzi.StandardDate;
                t.DaylightDate = tzi.DaylightDate;
                t.StandardName = new byte[64];
                t.DaylightName = new byte[64];

                SystemTimeToTzSpecificLocalTime(ref t, ref universal, out local);

                // The result is rebuilt from the fields the call wrote and has an unspecified
                // DateTimeKind.
                return new DateTime(local.wYear, local.wMonth, local.wDay, local.wHour, 
                    local.wMinute, local.wSecond, local.wMilliseconds);
            }
            catch
            {
                throw new ApplicationException(
                    "The time could not be calculated for the specified time zone.");
            }
        }

        /// <summary>
        /// Builds year, two-digit month and two-digit day with no separators, so 5 April 2006 gives
        /// "20060405". GetDateFromDBDateString reads it back.
        /// </summary>
        public static string GetDBDateString(System.DateTime dt)
        {
            return dt.Year.ToString()
                + dt.Month.ToString().PadLeft(2, '0')
                + dt.Day.ToString().PadLeft(2, '0');
        }


        /// <summary>
        /// Convert a string in database format (edgar format) to corresponding DateTime.
        /// </summary>
        /// <param name="dateString">A string must contain only 8 numeric char e.g. 20060405</param>
        /// <returns>If success, it return corresponding datetime; If failed returns DateTime.MinValue</returns>
        public static DateTime GetDateFromDBDateString(string dateString)
        {
            // Any length other than eight characters, a non-numeric part, or an impossible date
            // such as "20061332" gives DateTime.MinValue instead of an exception.
            if (dateString == null || dateString.Length != 8 )
                return DateTime.MinValue;

            try
            {
                int y = int.Parse(dateString.Substring(0,4));
                int m = int.Parse(dateString.Substring(4,2));
                int d = int.Parse(dateString.Substring(6,2));
                
                return new System.DateTime(y, m, d);
            }
            catch {}

            return DateTime.MinValue;
        }
    }
    #endregion

    #region Xml Helper Class

    /// <summary>
    /// Walks the children of one element. Position the reader on the parent element, construct the
    /// helper, and call ReadThisLevel in a loop; each true result leaves the reader on the next
    /// child. Because this is a struct, each copy keeps its own progress, so every call must go
    /// through the same variable.
    /// </summary>
    public struct XmlHelper
    {
        System.Xml.XmlReader _reader;
        int _childDepth;
        bool _parentRead;

        public XmlHelper(System.Xml.XmlReader reader)
        {
            _reader = reader;
            _parentRead = false;
            _childDepth = 0;
        }

        /// <summary>
        /// With elementsOnly set, text and other non-element children are passed over, and true
        /// means the reader is on a child element.
        /// </summary>
        public bool ReadThisLevel(bool elementsOnly)
        {
            if (elementsOnly)
            {
                while (ReadThisLevel())
                {
                    if(_reader.NodeType==System.Xml.XmlNodeType.Element)
                        return true;
                }
                return false;
            }
            else
                return ReadThisLevel();
        }

        public bool ReadThisLevel()
        {
            // If document not loaded we have a problem
            if(_reader.MoveToContent()==System.Xml.XmlNodeType.None)
                return false;
            
            // The first call consumes the parent's start tag and records the depth of its
            // children. An empty or childless parent returns false straight away.
            if(!_parentRead)
            {
                // This is first read. We will read parent level and then pos at child level

                if(_reader.IsEmptyElement)
                return false; // Empty element has no children

                // if parent is empty return false
                _reader.ReadStartElement();
                _reader.MoveToContent();
                if(_reader.NodeType == System.Xml.XmlNodeType.None || _reader.NodeType == System.Xml.XmlNodeType.EndElement)
                    return false;
                _childDepth = _reader.Depth;
                _parentRead = true;
                return true;
            }
            else
            {
                // The caller may have read into the current child. The reader is first brought
                // back to the child depth, and then Skip moves past the whole child to its next
                // sibling.
                if(_reader.Depth < _childDepth)
                    throw new ApplicationException("XML parsed beyond current scope.");
                if(_reader.Depth > _childDepth && !ReadToDepth(_childDepth))
                    return false;
                
                _reader.Skip();
                _reader.MoveToContent();
                // Reaching the parent's end tag ends the loop, with the reader left on that end
                // tag. The depth check confirms that it belongs to the parent and not to a deeper
                // element.
                if(_reader.NodeType == System.Xml.XmlNodeType.None || _reader.NodeType == System.Xml.XmlNodeType.EndElement)
                {
                    if(_reader.Depth!=_childDepth-1)
                        throw new ApplicationException("Depth incorrect");
                    return false;
                }
                return true;
            }
        }
        
        /// <summary>
        /// Reads forward until the reader is at the given depth, or returns false if the document
        /// ends first.
        /// </summary>
        bool ReadToDepth(int depth)
        {
            while(_reader.Depth != depth)
            {
                if(!_reader.Read())
                    return false;
            }
            return true;
        }

        /// <summary>
        /// For an element with content, moves to its first child node, which must be a text node,
        /// and returns that node's value; the reader stays on the text node. An empty element
        /// returns null without moving the reader.
        /// </summary>
        public string ReadText()
        {
            if(_reader.IsEmptyElement)
                return null;

            _reader.Read();
            if(_reader.NodeType!=System.Xml.XmlNodeType.Text)
                throw new ApplicationException("Expected text content");
            return _reader.Value;
        }
    }

    #endregion
}
