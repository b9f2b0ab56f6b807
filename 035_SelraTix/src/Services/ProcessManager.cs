/*
 * Relaunches the running executable with named parameters and converts those parameters to and
 * from text. ProcessParameters stores one or more values under each name. The string builders
 * write a name and its values as name=v1,v2 and separate pairs with a space; the command-line form
 * also wraps each pair in quotes. ArrayToParams reads name=value tokens back and splits
 * comma-separated values into separate entries under the same name.
 */
using SelraTix.Commons;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace SelraTix.Services
{
	public class ProcessManager : IProcessManager
	{
		private const string ParamDelimiter = " ";
		private const string SameParamDelimeter = ",";
		private const string ParamNameValueDelimiter = "=";
		private const string ParamStartEnd = "\"";

		/// <summary>
		/// Starts the program again with the parameters as its command line.
		/// </summary>
		public void StartAppWithNewProcess(ProcessParameters parameters)
		{
			// Environment.ProcessPath is the current executable, so the new process is another
			// instance of this application with the parameters as its arguments.
			Process process = new Process
			{
				StartInfo =
				{
					FileName = Environment.ProcessPath,
					Arguments = ParamToCommandLineString(parameters)
				}
			};
			process.Start();

		}

		public Process GetCurrentProcess()
		{
			return Process.GetCurrentProcess();
		}

		/// <summary>
		/// With FilePathParam holding a.msi and b.msi, and ResponseTransformParam holding t.mst,
		/// the result is FilePathParam=a.msi,b.msi ResponseTransformParam=t.mst. A comma follows
		/// each value except the last, and a space follows each pair except the last.
		/// </summary>
		public string ParamToString(ProcessParameters parameters)
		{
			string paramsString = string.Empty;
			foreach (var parameterItem in parameters)
			{
				paramsString += parameterItem.Key + ParamNameValueDelimiter;
				foreach (string paramItemValue in parameterItem.Value)
				{
					paramsString += paramItemValue;
					if (!paramItemValue.Equals(parameterItem.Value.Last()))
					{
						paramsString += SameParamDelimeter;
					}
				}

				if (!parameterItem.Equals(parameters.Last()))
				{
					paramsString += ParamDelimiter;
				}
			}

			return paramsString;
		}

		/// <summary>
		/// The same input as ParamToString gives "FilePathParam=a.msi,b.msi"
		/// "ResponseTransformParam=t.mst". The quotes keep a value that contains spaces as one
		/// command-line argument.
		/// </summary>
		public string ParamToCommandLineString(ProcessParameters parameters)
		{
			string paramsString = string.Empty;
			foreach (var parameterItem in parameters)
			{
				paramsString += ParamStartEnd + parameterItem.Key + ParamNameValueDelimiter;
				foreach (string paramItemValue in parameterItem.Value)
				{
					paramsString += paramItemValue;
					if (!paramItemValue.Equals(parameterItem.Value.Last()))
					{
						paramsString += SameParamDelimeter;
					}
				}

				// Each name=value pair is wrapped in its own quotes.
				paramsString += ParamStartEnd;
				if (!parameterItem.Equals(parameters.Last()))
				{
					paramsString += ParamDelimiter;
				}
			}

			return paramsString;
		}

		/// <summary>
		/// A token is used only if splitting on '=' gives exactly two parts. A token with no '=',
		/// or with '=' inside its value, is skipped. For example, FilePathParam=a.msi,b.msi adds
		/// two values under FilePathParam.
		/// </summary>
		public ProcessParameters ArrayToParams(string[] parameters)
		{
			var processParameters = new ProcessParameters();
			foreach (string command in parameters)
			{
				string[] commandValues = command.Split(ParamNameValueDelimiter.ToCharArray());
				if(commandValues.Length == 2)
				{
					string[] commaValues = commandValues[1].Split(SameParamDelimeter.ToCharArray());
					foreach(string commaValue in commaValues)
					{
						processParameters.Add(commandValues[0], commaValue);
					}
				}				
			}

			return processParameters;
		}
	}


/// <summary>
/// Enumeration yields each name together with its collection of values, which is what the string
/// builders walk through.
/// </summary>
public class ProcessParameters : IEnumerable<KeyValuePair<string, ICollection<string>>>
	{
		public const string FilePathParam = "FilePathParam";
		public const string ResponseTransformParam = "ResponseTransformParam";
		private MultiMap<String, String> parameters = new MultiMap<String, String>();

		public void Add(string paramName, string paramValue)
		{
			parameters.Put(paramName, paramValue);
		}

		public void Add(string paramName, IEnumerable<string> paramValueEnumerable)
		{
			foreach (var paramValue in paramValueEnumerable)
			{
				parameters.Put(paramName, paramValue);
			}
		}

		public IEnumerator<KeyValuePair<string, ICollection<string>>> GetEnumerator()
		{
			return parameters.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return parameters.GetEnumerator();
		}

		public ICollection<string> this[string paramName]
		{
			get { return parameters[paramName]; }
		}
	}
}
