/*
 * Holds a version of two to five dot-separated non-negative integers (major, minor, CD, patch,
 * hotfix), with -1 marking an unset trailing field. Constructors fill the fields from a string or
 * from integers and reject negative values. Every constructor sets fields left to right, so a -1
 * field is only followed by other -1 fields, and ToString relies on this to pick how many parts to
 * print. CompareTo orders versions field by field. The relational operators route through
 * CompareTo, while ==, != and GetHashCode route through Equals and ToString.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Globalization;

namespace Sage.Services
{
    /// <summary>
    /// SIMVersion class delibrately structured to have similar semantics as System.Version
    /// in terms of CompareTo, Equals and ToString etc.
    /// 
    /// </summary>
    [ComVisibleAttribute(true)]
    [Serializable()]
    public sealed class SIMVersion : ICloneable, IComparable, IComparable<SIMVersion>, IEquatable<SIMVersion>  {

        /// <summary>
        /// Yields 0.0 with CD, patch and hotfix unset; Clone uses it only as a blank instance and
        /// then overwrites every field.
        /// </summary>
        public SIMVersion() {
            _Major = 0;
            _Minor = 0;
            _CDVersion = -1;
            _Patch = -1;
            _Hotfix = -1;
        }

        public SIMVersion(String version) 
            : this(version, -1)
        {
        }

        /// <summary>
        /// numValidDigits sets the fields that the string leaves out to 0 instead of -1: ("1.2", 5)
        /// becomes 1.2.0.0.0 and prints that way, while ("1.2", -1) keeps them unset and prints
        /// "1.2". The padding is set before parsing, so any field the string does give overwrites
        /// it.
        /// </summary>
        public SIMVersion(String version, int numValidDigits) {
            _CDVersion = -1;
            _Patch = -1;
            _Hotfix = -1;

            if (numValidDigits > 2)
                _CDVersion = 0;
            if (numValidDigits > 3)
                _Patch = 0;
            if (numValidDigits > 4)
                _Hotfix = 0;

            // The padding above is assigned before this check, but a null version still throws
            // before the object can be used.
            if (version == null) {
                throw new ArgumentNullException("version");
            }

            // Splitting "1" or "" gives one part and "1.2.3.4.5.6" gives six, so both throw here;
            // an empty part such as in "1..2" instead makes int.Parse throw a FormatException.
            String[] parts = version.Split(new char[] { '.' });
            int numFields = parts.Length;
            if (numFields < 2 || numFields > 5) {
                throw new ArgumentException();
            }

            // int.Parse accepts a leading minus sign, so "-1.0" parses and is then rejected by the
            // range check.
            _Major = int.Parse(parts[0], CultureInfo.InvariantCulture);
            if (_Major < 0) {
                throw new ArgumentOutOfRangeException("major version", "Version out of range");
            }

            _Minor = int.Parse(parts[1], CultureInfo.InvariantCulture);
            if (_Minor < 0) {
                throw new ArgumentOutOfRangeException("minor version", "Version out of range");
            }

            numFields -= 2;
            if (numFields > 0) {
                _CDVersion = int.Parse(parts[2], CultureInfo.InvariantCulture);
                if (_CDVersion < 0) {
                    throw new ArgumentOutOfRangeException("cd version", "Version out of range");
                }

                numFields--;
                if (numFields > 0) {
                    _Patch = int.Parse(parts[3], CultureInfo.InvariantCulture);
                    if (_Patch < 0) {
                        throw new ArgumentOutOfRangeException("patch", "Version out of range");
                    }
                }

                // This decrement sits outside the patch block but inside the CD block, so hotfix
                // is read only when all five parts are present (3, 2, 1 remaining).
                numFields--;
                if (numFields > 0) {
                    _Hotfix = int.Parse(parts[4], CultureInfo.InvariantCulture);
                    if (_Hotfix < 0) {
                        throw new ArgumentOutOfRangeException("hotfix", "Version out of range");
                    }
                }
            }
        }

        /// <summary>
        /// Each integer constructor leaves the fields it does not take at -1 and checks every
        /// argument before assigning any of them.
        /// </summary>
        public SIMVersion(int major, int minor) {
            _CDVersion = -1;
            _Patch = -1;
            _Hotfix = -1;

            if (major < 0) {
                throw new ArgumentOutOfRangeException("major", "Version out of range");
            }

            if (minor < 0) {
                throw new ArgumentOutOfRangeException("minor", "Version out of range");
            }           

            _Major = major;
            _Minor = minor;
        }

        public SIMVersion(int major, int minor, int cd) {
            _CDVersion = -1;
            _Patch = -1;
            _Hotfix = -1;

            if (major < 0) {
                throw new ArgumentOutOfRangeException("major", "Version out of range");
            }

            if (minor < 0) {
                throw new ArgumentOutOfRangeException("minor", "Version out of range");
            }

            if (cd < 0) {
                throw new ArgumentOutOfRangeException("cd", "Version out of range");
            }

            _Major = major;
            _Minor = minor;
            _CDVersion = cd;
        }

        public SIMVersion(int major, int minor, int cd, int patch) {
            _CDVersion = -1;
            _Patch = -1;
            _Hotfix = -1;

            if (major < 0) {
                throw new ArgumentOutOfRangeException("major", "Version out of range");
            }

            if (minor < 0) {
                throw new ArgumentOutOfRangeException("minor", "Version out of range");
            }

            if (cd < 0) {
                throw new ArgumentOutOfRangeException("cd", "Version out of range");
            }

            if (patch < 0) {
                throw new ArgumentOutOfRangeException("patch", "Version out of range");
            }

            _Major = major;
            _Minor = minor;
            _CDVersion = cd;
            _Patch = patch;
        }

        public SIMVersion(int major, int minor, int cd, int patch, int hotfix) {
            _CDVersion = -1;
            _Patch = -1;
            _Hotfix = -1;

            if (major < 0) {
                throw new ArgumentOutOfRangeException("major", "Version out of range");
            }

            if (minor < 0) {
                throw new ArgumentOutOfRangeException("minor", "Version out of range");
            }

            if (cd < 0) {
                throw new ArgumentOutOfRangeException("cd", "Version out of range");
            }

            if (patch < 0) {
                throw new ArgumentOutOfRangeException("patch", "Version out of range");
            }

            if (hotfix < 0) {
                throw new ArgumentOutOfRangeException("hotfix", "Version out of range");
            }

            _Major = major;
            _Minor = minor;
            _CDVersion = cd;
            _Patch = patch;
            _Hotfix = hotfix;
        }

        public int Major {
            get {
                return _Major;
            }
        }

        /// <summary>
        /// Returns the upper 16 bits of the patch value: patch 70000 gives 1 and patch 5 gives 0,
        /// while an unset patch (-1) shifts arithmetically to -1.
        /// </summary>
        public short MajorRevision {
            get {
                return ((short)(_Patch >> 0x10));
            }
        }

        public int Minor {
          get {
             return _Minor;
          }
        }
        
        public int CD {
            get {
                return _CDVersion;
            }
        }

        public int Patch {
            get {
                return _Patch;
            }
        }

        public int Hotfix {
            get {
                return _Hotfix;
            }
        }

        /// <summary>
        /// Copies all five fields into a fresh instance, so the clone compares and hashes the same
        /// as the source.
        /// </summary>
        public object Clone() {
            SIMVersion v = new SIMVersion();
            v._Major = _Major;
            v._Minor = _Minor;
            v._CDVersion = _CDVersion;
            v._Patch = _Patch;
            v._Hotfix = _Hotfix;
            return v;
        }

        /// <summary>
        /// A null argument sorts below any instance and gives 1, while any object that is not a
        /// SIMVersion throws.
        /// </summary>
        public int CompareTo(Object version) {
            if (version == null) {
                return 1;
            }

            SIMVersion v = version as SIMVersion;
            if (v == null) {
                throw new ArgumentException("Argument must be SIMVersion");
            }

            return CompareTo(v);
        }

        /// <summary>
        /// Compares major, minor, CD, patch and hotfix in turn and stops at the first difference.
        /// An unset field (-1) is lower than any set value, so 1.2 &lt; 1.2.0 &lt; 1.2.0.0.
        /// </summary>
        public int CompareTo(SIMVersion value) {
            if (value == null) {
                return 1;
            }

            if (_Major != value._Major) {
                if (_Major > value._Major) {
                    return 1;
                }
                else {
                    return -1;
                }
            }

            if (_Minor != value._Minor) {
                if (_Minor > value._Minor) {
                    return 1;
                }
                else {
                    return -1;
                }
            }

            if (_CDVersion != value._CDVersion) {
                if (_CDVersion > value._CDVersion) {
                    return 1;
                }
                else {
                    return -1;
                }
            }

            if (_Patch != value._Patch) {
                if (_Patch > value._Patch) {
                    return 1;
                }
                else {
                    return -1;
                }
            }

            // Hotfix is the last field, so equal hotfix values here mean all five fields match.
            if (_Hotfix == value._Hotfix) {
                return 0;
            }

            if (_Hotfix > value._Hotfix) {
                return 1;
            }

            return -1;
        }

        /// <summary>
        /// Unset fields must match exactly, so 1.2 and 1.2.0 are not equal, which agrees with
        /// CompareTo giving a non-zero result for them.
        /// </summary>
        public override bool Equals(Object obj) {
            SIMVersion v = obj as SIMVersion;

            if (v == null) {
                return false;
            }

            return _Major == v._Major &&
                   _Minor == v._Minor &&
                   _CDVersion == v._CDVersion &&
                   _Patch == v._Patch &&
                   _Hotfix == v._Hotfix;
        }

        public bool Equals(SIMVersion obj) {
            if (obj == null) {
                return false;
            }

            return _Major == obj._Major &&
                   _Minor == obj._Minor &&
                   _CDVersion == obj._CDVersion &&
                   _Patch == obj._Patch &&
                   _Hotfix == obj._Hotfix;
        }

        /// <summary>
        /// ToString depends only on the five fields, so equal instances produce equal strings and
        /// therefore equal hash codes.
        /// </summary>
        public override int GetHashCode() {
            return ToString().GetHashCode();
        }

        /// <summary>
        /// Casting to object makes these null tests plain reference checks rather than calls back
        /// into this operator.
        /// </summary>
        public static bool operator ==(SIMVersion v1, SIMVersion v2) {
            if (((object)v1) == null) {
                return ((object)v2) == null;
            }

            return v1.Equals(v2);
        }

        /// <summary>
        /// &gt; and &gt;= swap their operands and call &lt; and &lt;=, so a null right-hand side
        /// becomes the left operand there and throws ArgumentNullException.
        /// </summary>
        public static bool operator >(SIMVersion v1, SIMVersion v2) {
            return (v2 < v1);
        }

        public static bool operator >=(SIMVersion v1, SIMVersion v2) {
            return (v2 <= v1);
        }

        public static bool operator !=(SIMVersion v1, SIMVersion v2) {
            return !(v1 == v2);
        }

        public static bool operator <(SIMVersion v1, SIMVersion v2) {
            // This == is the overloaded operator, which handles null on either side. A null v2
            // reaches CompareTo, which returns 1, so v1 < null is false.
            if (v1 == null) {
                throw new ArgumentNullException("v1");
            }

            return v1.CompareTo(v2) < 0;
        }

        public static bool operator <=(SIMVersion v1, SIMVersion v2) {
            if (v1 == null) {
                throw new ArgumentNullException("v1");
            }

            return v1.CompareTo(v2) <= 0;
        }

        /// <summary>
        /// The first unset field decides how many parts to print: CD unset prints "3.1", and patch
        /// unset prints "3.1.4".
        /// </summary>
        public override String ToString() {
            if (_CDVersion == -1) {
                return ToString(2);
            }

            if (_Patch == -1) {
                return ToString(3);
            }
            
            if (_Hotfix == -1) {
                return ToString(4);
            }

            return ToString(5);
        }

        /// <summary>
        /// A count of 0, 1 or 2 prints at most major.minor even when more fields are set. A count
        /// of 3 to 5 throws ArgumentException if any requested field is unset, and a count above 5
        /// or below 0 throws even when every field is set, because it passes all the checks without
        /// matching a count.
        /// </summary>
        public String ToString(int fieldCount) {
            switch (fieldCount) {
                case 0:
                    return String.Empty;
                case 1:
                    return _Major.ToString();
                case 2:
                    return _Major + "."+ _Minor;
                default:
                    if (_CDVersion == -1) {
                        throw new ArgumentException();
                    }

                    if (fieldCount == 3) {
                        return _Major + "." + _Minor + "." + _CDVersion;
                    }

                    if (_Patch == -1) {
                        throw new ArgumentException();
                    }

                    if (fieldCount == 4) {
                        return Major + "." + _Minor + "." + _CDVersion + "." + _Patch;
                    }

                    if (_Hotfix == -1) {
                        throw new ArgumentException();
                    }

                    if (fieldCount != 5) {
                        throw new ArgumentException();
                    }

                    return Major + "." + _Minor + "." + _CDVersion + "." + _Patch + "." + _Hotfix;
            }
        }

        // Major version
        private int _Major;

        // Minor version
        private int _Minor;

        /// <summary>
        /// The CD, patch and hotfix fields use -1 for unset, and every constructor and the
        /// comparison logic depend on that value.
        /// </summary>
        private int _CDVersion;

        private int _Patch;

        private int _Hotfix;
    }
}
