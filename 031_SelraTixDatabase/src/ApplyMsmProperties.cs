/*
 * Settings for applying a merge module: source path, target feature and directory, language,
 * cabinet placement, and callbacks for merge errors and progress messages.
 */
using System;
using System.Collections.Generic;
namespace SelraTix.Database
{
	public class ApplyMsmProperties
	{
		public string MsmPath
		{
			get;
			set;
		}

		public string Feature
		{
			get;
			set;
		}

		public string Directory
		{
			get;
			set;
		}

		public short Language
		{
			get;
			set;
		}

		public bool BuildCABInside
		{
			get;
			set;
		}

		public Func<IEnumerable<MsmMergeError>, MsmErrorHandlingAction> ErrorHandlingCallback
		{
			get;
			set;
		}

		public Action<string> ProgressCallback
		{
			get;
			set;
		}

		public ApplyMsmProperties()
		{
			BuildCABInside = true;
			// By default every error list gets the Apply answer, so merges go ahead unless the
			// caller replaces this callback.
			ErrorHandlingCallback = ((IEnumerable<MsmMergeError> errors) => MsmErrorHandlingAction.Apply);
		}
	}
}
