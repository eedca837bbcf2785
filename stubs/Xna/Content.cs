// Stand-in for the XNA Framework 3.1 content pipeline (no registry serves XNA 3.1).
// Art (Texture2D, Model, Effect, SpriteFont) comes back as blank placeholders named after the
// asset; any other type is read by the project's own ContentTypeReader<T> over the .xnb file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
	public class ContentLoadException : Exception
	{
		public ContentLoadException(string message) : base(message) { }
	}

	public class ContentManager
	{
		Dictionary<string, object> m_Loaded = new Dictionary<string, object>();

		public ContentManager(IServiceProvider serviceProvider) { RootDirectory = ""; }

		public string RootDirectory { get; set; }

		public virtual T Load<T>(string assetName)
		{
			object asset;
			if (m_Loaded.TryGetValue(assetName, out asset)) return (T)asset;

			string file = Path.Combine(AppContext.BaseDirectory, RootDirectory, assetName.Replace('\\', '/') + ".xnb");
			if (!File.Exists(file)) throw new ContentLoadException("File not found: " + file);

			if (typeof(T) == typeof(Texture2D)) asset = new Texture2D { Name = assetName };
			else if (typeof(T) == typeof(Model)) asset = new Model { Name = assetName };
			else if (typeof(T) == typeof(Effect)) asset = new Effect { Name = assetName };
			else if (typeof(T) == typeof(SpriteFont)) asset = new SpriteFont { Name = assetName };
			else
			{
				ContentTypeReader<T> reader = FindReader<T>();
				using (ContentReader input = new ContentReader(File.OpenRead(file)))
				{
					// XNA first reads the .xnb header and the type readers it lists, while this
					// stub hands the raw file straight to the reader that FindReader picked.
					asset = reader.ReadAsset(input);
				}
			}
			m_Loaded[assetName] = asset;
			return (T)asset;
		}

		static ContentTypeReader<T> FindReader<T>()
		{
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = assembly.GetTypes(); }
				catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				foreach (Type type in types)
				{
					if (!type.IsAbstract && typeof(ContentTypeReader<T>).IsAssignableFrom(type))
						return (ContentTypeReader<T>)Activator.CreateInstance(type);
				}
			}
			throw new ContentLoadException("No ContentTypeReader for " + typeof(T).Name);
		}
	}

	// Reads plain little-endian values: int, string (length-prefixed UTF-8), Vector3, Quaternion.
	public class ContentReader : BinaryReader
	{
		internal ContentReader(Stream input) : base(input, Encoding.UTF8) { }

		public T ReadObject<T>()
		{
			object value;
			// XNA's ReadObject reads a type-reader index before the value, while this stub reads
			// only the bare value, and only for these four types.
			if (typeof(T) == typeof(int)) value = ReadInt32();
			else if (typeof(T) == typeof(string)) value = ReadString();
			else if (typeof(T) == typeof(Vector3)) value = new Vector3(ReadSingle(), ReadSingle(), ReadSingle());
			else if (typeof(T) == typeof(Quaternion)) value = new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
			else throw new ContentLoadException("Cannot read " + typeof(T).Name);
			return (T)value;
		}
	}

	public abstract class ContentTypeReader<T>
	{
		protected abstract T Read(ContentReader input, T existingInstance);

		internal T ReadAsset(ContentReader input) { return Read(input, default(T)); }
	}
}
