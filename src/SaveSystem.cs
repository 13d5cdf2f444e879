using System;
using System.IO;

/// <summary>
/// Reads and writes whole save files. On this desktop build a job is plain file I/O done at once:
/// the callback is called, with the job and its result, before LoadFromFile/SaveToFile return.
/// There are no system save dialogs here; failures are logged.
/// </summary>
public class SaveSystem
{
	public class LoadJob
	{
		public string filename;
		/// <summary>
		/// The caller's buffer, holding the file from its start; bytes after the file are zeroed.
		/// </summary>
		public byte[] contents;
	}

	public class SaveJob
	{
		public string filename;
	}

	public delegate void LoadFinishedDelegate(LoadJob job, SaveResult result);
	public delegate void SaveFinishedDelegate(SaveJob job, SaveResult result);

	private static SaveSystem instance;

	/// <summary>
	/// Created on first use, so it is never null.
	/// </summary>
	public static SaveSystem Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new SaveSystem();
			}
			return instance;
		}
	}

	/// <summary>
	/// Reads filename into buffer: the whole file if size is negative, else at most size bytes.
	/// A missing file, a file larger than the buffer or a read error give a non-Ok result.
	/// asynchronous says the caller would accept a later completion; this build always completes
	/// at once.
	/// </summary>
	public void LoadFromFile(string filename, byte[] buffer, int size, bool asynchronous, LoadFinishedDelegate callback)
	{
		LoadJob job = new LoadJob();
		job.filename = filename;
		job.contents = buffer;

		SaveResult result;
		try
		{
			if (!File.Exists(filename))
			{
				result = SaveResult.ErrorFileNotFound;
			}
			else
			{
				using (FileStream file = new FileStream(filename, FileMode.Open, FileAccess.Read))
				{
					long length = size < 0 ? file.Length : Math.Min(size, file.Length);
					if (length > buffer.Length)
					{
						result = SaveResult.ErrorReading;
					}
					else
					{
						int read = 0;
						while (read < length)
						{
							int n = file.Read(buffer, read, (int)length - read);
							if (n <= 0)
							{
								break;
							}
							read += n;
						}
						Array.Clear(buffer, read, buffer.Length - read);
						result = read == length ? SaveResult.Ok : SaveResult.ErrorReading;
					}
				}
			}
		}
		catch (Exception exc) when (exc is IOException || exc is UnauthorizedAccessException)
		{
			Logger.LogWarning(LogChannels.IO, "Error reading " + filename + ": " + exc.Message);
			result = SaveResult.ErrorReading;
		}

		if (callback != null)
		{
			callback(job, result);
		}
	}

	/// <summary>
	/// Writes contents (the first size bytes, or all of it if size is negative) to filename,
	/// creating its folder if needed. Without overwrite an existing file is left alone and the
	/// result is an error. asynchronous as in LoadFromFile; useDialogs would show the platform's
	/// error dialogs, which this build does not have.
	/// </summary>
	public void SaveToFile(string filename, byte[] contents, bool overwrite, int size, bool asynchronous, bool useDialogs, SaveFinishedDelegate callback)
	{
		SaveJob job = new SaveJob();
		job.filename = filename;

		SaveResult result;
		try
		{
			string folder = Path.GetDirectoryName(filename);
			if (!string.IsNullOrEmpty(folder))
			{
				Directory.CreateDirectory(folder);
			}

			int count = size < 0 ? contents.Length : Math.Min(size, contents.Length);
			using (FileStream file = new FileStream(filename, overwrite ? FileMode.Create : FileMode.CreateNew, FileAccess.Write))
			{
				file.Write(contents, 0, count);
			}
			result = SaveResult.Ok;
		}
		catch (Exception exc) when (exc is IOException || exc is UnauthorizedAccessException)
		{
			Logger.LogWarning(LogChannels.IO, "Error writing " + filename + ": " + exc.Message);
			result = SaveResult.ErrorWriting;
		}

		if (callback != null)
		{
			callback(job, result);
		}
	}
}
