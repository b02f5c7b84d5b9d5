/*
 * Creates a randomly named directory under the system temp path on construction, and deletes it
 * with all its contents on Dispose.
 */
using System;
using System.IO;

namespace FakePlugin.Utilities
{
	class TempDirectory: IDisposable
	{
		string _tempDirectory = "";

		public TempDirectory()
		{
			_tempDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(_tempDirectory);
		}

		public void Dispose()
		{
			Directory.Delete(_tempDirectory, true);
		}

		public string GetPath()
		{
			return _tempDirectory;
		}
	}
}
