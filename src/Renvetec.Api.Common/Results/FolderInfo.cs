/*
 * Holds a folder's Name, Path, Workgroup, type, browse method and DisplayName, and gives it value
 * equality. Equals, the == and != operators and GetHashCode all use only Name, DisplayName and
 * Path, so instances that differ in Workgroup, FolderInfoType or BrowseStorageMethod still count
 * as equal. Every property is settable, so changing one of those three while an instance sits in a
 * hash-based set or dictionary leaves it filed under its old hash.
 */
using System;

namespace Renvetec.Api.Common.Results
{
    public sealed class FolderInfo : IEquatable<FolderInfo>
    {
        #region Properties
        public string Name
        {
            get;
            set;
        }

        public string Path
        {
            get;
            set;
        }

        public string Workgroup
        {
            get;
            set;
        }

        public FolderInfoType FolderInfoType
        {
            get;
            set;
        }

        public BrowseStorageMethod BrowseStorageMethod
        {
            get;
            set;
        }

        public string DisplayName { get; set; }

        #endregion

        /// <summary>
        /// Leaves Workgroup null; BrowseStorageMethod defaults to FromUnity and DisplayName to
        /// null.
        /// </summary>
        public static FolderInfo Create(string name, string path, FolderInfoType folderInfoType, BrowseStorageMethod browseStorageMethod = BrowseStorageMethod.FromUnity, string displayName = null)
        {
            return new FolderInfo()
            {
                Name = name,
                Path = path,
                FolderInfoType = folderInfoType,
                BrowseStorageMethod = browseStorageMethod,
                DisplayName = displayName
            };
        }


        /// <summary>
        /// Falls back to Name when DisplayName is null.
        /// </summary>
        public override string ToString()
        {
            return DisplayName ?? Name;
        }

        /// <summary>
        /// Delegates to ==, which returns false for a null other.
        /// </summary>
        public bool Equals(FolderInfo other)
        {
            return this == other;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // With all three fields null, the hash is 17*23 = 391, then 391*23 = 8993, then
                // 8993*23 = 206839. The unchecked block lets larger products wrap instead of
                // throwing.
                int hash = 17;
                hash = hash * 23 + (Name != null ? Name.GetHashCode() : 0);
                hash = hash * 23 + (DisplayName != null ? DisplayName.GetHashCode() : 0);
                hash = hash * 23 + (Path != null ? Path.GetHashCode() : 0);
                return hash;
            }
        }

        public override bool Equals(object obj)
        {
            // A non-FolderInfo obj becomes null through as, so the result is false.
            return Equals(obj as FolderInfo);
        }

        public static bool operator ==(FolderInfo f1, FolderInfo f2)
        {
            // Covers the same instance and the case where both sides are null.
            if(Object.ReferenceEquals(f1, f2))
            {
                return true;
            }

            if (Object.ReferenceEquals(f1, null) || Object.ReferenceEquals(f2, null))
                return false;

            // String == compares ordinally and case-sensitively.
            return
                f1.Name == f2.Name &&
                f1.DisplayName == f2.DisplayName &&
                f1.Path == f2.Path;
        }

        public static bool operator !=(FolderInfo f1, FolderInfo f2)
        {
            return !(f1 == f2);
        }
    }
}
