/*
 * Base for the nodes of the cloud storage tree, each wrapping an optional Google Cloud Storage
 * object and a link to its parent. Concrete subclasses supply the data, transfer and enumeration
 * operations. This class derives path, name, type and existence from the wrapped object or, when
 * there is none, from the key given at construction. Identity is the concrete type plus FullName,
 * and Equals, ==, GetHashCode and ToString all follow it.
 */
using Google.Apis.Storage.v1.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;


namespace CaoProvGoogleCloudStorage.CloudStorage
{
	internal abstract class StorageBase : IStorage, IEquatable<StorageBase>
	{
		private string _name;

		public abstract int Size { get; }
		public abstract DateTime LastWriteTime { get; }

		public abstract IStorage Create(string createPath);
		public abstract IStorage CreateUnderPath(string createPath, FileSystemType fileType = FileSystemType.Directory, bool bCreateVirtualToReal = false);
		public abstract IStorage GetObject(string path);

		public abstract void CopyTo(string path, bool overwrite);
		public abstract void MoveTo(string path, bool overwrite);
		public abstract void Delete();

		public abstract string GetString();
		public abstract byte[] GetRawData();
		public abstract void SetString(string value);
		public abstract void SetRawData(byte[] value);

		public abstract void Download(string destLocalPath, bool overwrite);
		public abstract void Upload(string cloudPath, string localPath, bool overwrite);

		public abstract IEnumerable<IStorage> EnumerateObjects(string searchPath, SearchOption searchOption);
		public abstract IEnumerable<IStorage> EnumerateSearchObjects(string searchPattern, SearchOption searchOption, bool bEntityOnly = false);
		public abstract List<IStorage> GetFolderObjects(string topPath, SearchOption searchOption, bool bEntityOnly = false);
		public abstract string[] GetAllObjectPath(string filter);


		public Google.Apis.Storage.v1.Data.Object CloudEntityObject { get; set; }
		/// <summary>
		/// Walks up the parents until it reaches a node whose parent has the same FullName; the
		/// root is its own parent, which ends the recursion.
		/// </summary>
		protected IStorage Root { get { return ParentObject.FullName == FullName ? this : ParentObject.Root; } }
		protected StorageBase ParentObject { get; private set; }

		protected StorageBase(StorageFolder parent, Google.Apis.Storage.v1.Data.Object storageObject, string objectKey = "")
		{
			// A null parent makes the node its own parent, which is how Root recognises the top of
			// the tree.
			ParentObject = parent ?? this;
			CloudEntityObject = storageObject;
			StorageObjectkey = objectKey;
		}

		public bool IsCaoFileObject { get; set; }
		public string StorageObjectkey { get; private set; }

		public string Name
		{
			get { return _name ?? GetName(); }
		}

		public string ParentFullName
		{
			get
			{
				string path;

				// A directory's trailing separator is removed first, so that its own name is the
				// part GetDirectoryName drops. The result always gets a trailing separator added.
				if (Type == CloudStorage.FileSystemType.Directory)
					path = UnixPath.GetDirectoryName(UnixPath.DelEndSeparator(FullName));
				else
					path = UnixPath.GetDirectoryName(FullName);

				path = UnixPath.AddEndSeparator(path);

				if (ParentObject != null && ParentObject.FullName != path)
					return path;

				return (ParentObject != null) ? ParentObject.FullName : "";
			}
		}

		public string FullName
		{
			get
			{
				// An attached cloud object takes priority, giving its name made absolute. Without
				// one the construction key is used, and an empty key means the root separator.
				if (CloudEntityObject != null)
					return UnixPath.GetAbsolutePath("", CloudEntityObject.Name);

				if (string.IsNullOrEmpty(StorageObjectkey))
					return UnixPath.PathSeparatorChar.ToString();
				return StorageObjectkey;
			}
		}

		public bool Exists
		{
			get { return CloudEntityObject != null; }
		}

		public FileSystemType Type
		{
			get
			{
				// The root, and any node without a cloud object, is treated as a Directory;
				// otherwise AccessStorage.IsFolder decides.
				return (FullName == UnixPath.PathSeparatorChar.ToString() || CloudEntityObject == null)
					? FileSystemType.Directory
					: (GoogleCloudStorage.CloudStorage.AccessStorage.IsFolder(CloudEntityObject) ? FileSystemType.Directory : FileSystemType.File);
			}
		}

		private string GetName()
		{
			if ( _name == null)
			{
				// Takes the last non-empty segment, so "/a/b/" yields "b"; a directory then gets
				// the separator added back ("b/"). The result is cached in _name.
				_name = FullName.Split(UnixPath.PathSeparatorChar).Where(path => !string.IsNullOrEmpty(path)).LastOrDefault();
				_name = _name ?? "";

				if (FileSystemTypeUtility.IsDirectory(Type))
					_name = UnixPath.AddEndSeparator(_name);
			}
			return _name;
		}

		public sealed override bool Equals(object obj)
		{
			return Equals(obj as StorageBase);
		}

		public bool Equals(StorageBase other)
		{
			if (ReferenceEquals(other, null))
				return false;

			if (ReferenceEquals(this, other))
				return true;

			// Nodes of different subclasses never compare equal, even with the same FullName, and
			// the FullName comparison is case-sensitive.
			if (GetType() != other.GetType())
				return false;

			return (FullName == other.FullName);
		}

		/// <summary>
		/// Hashes the same FullName that Equals compares; the member is sealed so subclasses cannot
		/// break that pairing.
		/// </summary>
		public sealed override int GetHashCode()
		{
			return FullName.GetHashCode();
		}

		public static bool operator ==(StorageBase left, StorageBase right)
		{
			if(ReferenceEquals(left, null) && ReferenceEquals(right, null)) return true;
			if (ReferenceEquals(left, null) || ReferenceEquals(right, null)) return false;
			return left.Equals(right);
		}

		public static bool operator !=(StorageBase left, StorageBase right)
		{
			return !(left == right);
		}

		public sealed override string ToString()
		{
			return FullName;
		}
	}
}
