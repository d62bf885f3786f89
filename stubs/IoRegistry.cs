// Stand-in for the I/O framework's hardware registry, which the host installs.
// The registry is a folder named by the environment variable IOREGISTRY_ROOT
// (when unset, .ioregistry in the user's home): a key is a folder, a value a file holding its text.
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Agilent.TMFramework.Connectivity
{
	public class IoRegistry : IDisposable
	{
		private readonly string m_path;

		public IoRegistry() : this(RootPath())
		{
			Directory.CreateDirectory(m_path);
		}

		private IoRegistry(string path)
		{
			m_path = path;
		}

		private static string RootPath()
		{
			string root = Environment.GetEnvironmentVariable("IOREGISTRY_ROOT");
			if (string.IsNullOrEmpty(root))
			{
				root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".ioregistry");
			}
			return root;
		}

		public IoRegistry OpenSubkey(string name)
		{
			return SubKeyExists(name) ? new IoRegistry(Path.Combine(m_path, name)) : null;
		}

		public IoRegistry CreateSubKey(string name)
		{
			return new IoRegistry(Directory.CreateDirectory(Path.Combine(m_path, name)).FullName);
		}

		public bool SubKeyExists(string name)
		{
			return Directory.Exists(Path.Combine(m_path, name));
		}

		public string[] GetSubKeyNames()
		{
			return Directory.GetDirectories(m_path).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
		}

		public string GetValue(string name, string defaultValue)
		{
			string file = Path.Combine(m_path, name);
			return File.Exists(file) ? File.ReadAllText(file) : defaultValue;
		}

		public int GetValue(string name, int defaultValue)
		{
			int value;
			return int.TryParse(GetValue(name, (string)null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		public void SetValue(string name, object value)
		{
			File.WriteAllText(Path.Combine(m_path, name), Convert.ToString(value, CultureInfo.InvariantCulture));
		}

		internal void DeleteValue(string name)
		{
			File.Delete(Path.Combine(m_path, name));
		}

		internal void DeleteSubKeyTree(string name)
		{
			if (SubKeyExists(name))
			{
				Directory.Delete(Path.Combine(m_path, name), true);
			}
		}

		public void Dispose()
		{
		}
	}
}
