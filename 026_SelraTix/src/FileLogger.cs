/*
 * Appends formatted log lines to one file that stays open for writing for the logger's whole
 * lifetime, with read sharing so others can view it while it is written. Each Log call builds a
 * line of the form <![LOG[message]LOG]!> followed by time, date, type and component attributes.
 * Then, under a lock, it checks the file size: past the limit, it copies the contents to a sibling
 * "<name>.old.log" and empties the file before writing.
 */
using System;
using System.IO;

public class FileLogger : IDisposable
{
	private readonly string _logFilePath;
	private readonly long _maxFileSizeBytes;
	private readonly string _component;
	private readonly FileStream _fileStream;
	private readonly StreamWriter _streamWriter;

	public FileLogger(string logFilePath, string component, long maxFileSizeBytes = 5 * 1024 * 1024)
	{
		_logFilePath = logFilePath;
		_maxFileSizeBytes = maxFileSizeBytes;
		_component = component;

		_fileStream = new FileStream(_logFilePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read);
		// OpenOrCreate starts at offset 0, so seeking to the end makes new lines append instead of
		// overwriting an existing log.
		_fileStream.Seek(_fileStream.Length, SeekOrigin.Begin);
		// AutoFlush pushes every line to the stream at once, so _fileStream.Length stays current
		// for the size check in Log.
		_streamWriter = new StreamWriter(_fileStream) { AutoFlush = true };
	}

	/// <summary>
	/// The three public methods differ only in the level number written as the type attribute: 1
	/// for info, 2 for warning, 3 for error.
	/// </summary>
	public void LogInfo(string message)
	{
		Log(message, 1);
	}

	public void LogWarning(string message)
	{
		Log(message, 2);
	}

	public void LogError(string message)
	{
		Log(message, 3);
	}

	#region IDisposable Support

	private bool _disposedValue;

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	protected virtual void Dispose(bool disposing)
	{
		if (!_disposedValue)
		{
			if (disposing)
			{
				_streamWriter.Dispose();
				_fileStream.Dispose();
			}
			_disposedValue = true;
		}
	}

	#endregion IDisposable Support

	private void Log(string message, int level)
	{
		var now = DateTimeOffset.Now;
		// The offset is written in signed minutes with no separator: +120 minutes gives
		// "14:03:07.125+120", -300 gives "-300", and zero gives "+0".
		var time = $"{now:HH:mm:ss.fff}{now.Offset.TotalMinutes:+#;-#;+0}";
		var date = $"{now:yyyy-MM-dd}";

		var logLine = $"<![LOG[{message}]LOG]!><time=\"{time}\" date=\"{date}\" type=\"{level}\" component=\"{_component}\">";

		lock (_logFilePath)
		{
			// The size is checked before writing, so the file can grow past the limit by the last
			// line written.
			if (_fileStream.Length > _maxFileSizeBytes)
			{
				_streamWriter.Flush();

				var dir = Path.GetDirectoryName(_logFilePath);
				var oldName = Path.GetFileNameWithoutExtension(_logFilePath) + ".old.log";
				var oldPath = Path.Combine(dir, oldName);
				// Overwriting replaces any earlier backup, so at most one ".old.log" generation is
				// kept.
				File.Copy(_logFilePath, oldPath, true);
				// Truncating moves the stream position back to offset zero, so the next WriteLine
				// starts a fresh file.
				_fileStream.SetLength(0);
			}

			_streamWriter.WriteLine(logLine);
		}
	}
}
