// Stand-in for XNA Framework 3.1 storage (no registry serves XNA 3.1): one storage device whose
// containers are real folders <storage root>/<title>. The storage root is a setting: the
// environment variable XNA_STORAGE_ROOT, by default a folder under the local application data.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
	public class StorageDevice
	{
		internal static readonly StorageDevice m_Device = new StorageDevice();

		public StorageContainer OpenContainer(string titleName)
		{
			string root = Environment.GetEnvironmentVariable("XNA_STORAGE_ROOT");
			if (string.IsNullOrEmpty(root))
				root = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "XnaStorage");
			return new StorageContainer(Directory.CreateDirectory(System.IO.Path.Combine(root, titleName)).FullName);
		}
	}

	public class StorageContainer : IDisposable
	{
		internal StorageContainer(string path) { Path = path; }
		public string Path { get; private set; }
		public void Dispose() { }
	}
}
