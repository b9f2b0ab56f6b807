/*
 * Sends application logging through log4net. Configure loads an XML configuration from a byte
 * array. The static helpers all write to one shared logger named "application", and GetLogger
 * returns any other named logger. Configuration has to run before messages can reach the
 * configured appenders.
 */
using System;
using System.IO;

// ReSharper disable ExplicitCallerInfoArgument

namespace SelraTix
{
	public class Logger
	{
		public static void Configure(byte[] config)
		{
			// The bytes are wrapped in a stream only for the configurator to read, and the stream
			// is disposed as soon as configuration returns.
			using (var ms = new MemoryStream(config))
			{
				log4net.Config.XmlConfigurator.Configure(ms);
			}
		}

		private static readonly log4net.ILog Default = log4net.LogManager.GetLogger("application");

		public static log4net.ILog GetLogger(string loggerName)
		{
			return log4net.LogManager.GetLogger(loggerName);
		}

		public static void Debug(string message)
		{
			Default.Debug(message);
		}

		public static void Info(string message)
		{
			Default.Info(message);
		}

		public static void Warn(string message)
		{
			Default.Warn(message);
		}

		public static void Warn(string message, Exception e)
		{
			Default.Warn(message, e);
		}

		public static void Error(string message)
		{
			Default.Error(message);
		}

		public static void Error(string message, Exception e)
		{
			Default.Error(message, e);
		}

		public static bool IsDebugEnabled()
		{
			return Default.IsDebugEnabled;
		}
	}
}
