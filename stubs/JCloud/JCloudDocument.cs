// Replacement for the JCloud iCloud document plug-in (JCloudDocument, JCloudDocumentOperation,
// JCloudDocumentError), written for this project from its callers: the cloud document store is a
// folder of local files. Reading a missing document ends with DocumentNotFound; writing creates or
// replaces it.
using System;
using System.IO;
using UnityEngine;

public enum JCloudDocumentError { PluginError, InvalidArguments, NativeError, DocumentNotFound, DownloadTimeout }

public class JCloudDocumentOperation
{
	public bool finished { get; internal set; }
	public bool success { get; internal set; }
	public object result { get; internal set; }
	public JCloudDocumentError? error { get; internal set; }
}

public static class JCloudDocument
{
	/// <summary>The folder that holds the documents; by default under Application.persistentDataPath.</summary>
	public static string Folder = null;

	static string PathOf(string name)
	{
		string folder = Folder ?? Path.Combine(Application.persistentDataPath, "JCloud");
		return Path.Combine(folder, name);
	}

	static JCloudDocumentOperation Run(string name, Func<string, object> action)
	{
		var op = new JCloudDocumentOperation();
		if (string.IsNullOrEmpty(name))
		{
			op.error = JCloudDocumentError.InvalidArguments;
		}
		else
		{
			try
			{
				op.result = action(PathOf(name));
				op.success = true;
			}
			catch (FileNotFoundException) { op.error = JCloudDocumentError.DocumentNotFound; }
			catch (DirectoryNotFoundException) { op.error = JCloudDocumentError.DocumentNotFound; }
			catch (IOException) { op.error = JCloudDocumentError.NativeError; }
		}
		op.finished = true;
		return op;
	}

	public static JCloudDocumentOperation FileReadAllBytes(string name)
	{
		return Run(name, p => File.ReadAllBytes(p));
	}

	public static JCloudDocumentOperation FileWriteAllBytes(string name, byte[] bytes)
	{
		return Run(name, p =>
		{
			Directory.CreateDirectory(Path.GetDirectoryName(p));
			File.WriteAllBytes(p, bytes);
			return true;
		});
	}
}
