/*
 * Holds a script text and the CustomScriptTarget it applies to, both fixed at construction.
 */
using MasterWrapper.Properties;

namespace MasterWrapper.Events
{
	public class CustomScriptAppliedEvent
	{
		public CustomScriptAppliedEvent(string script, CustomScriptTarget target)
		{
			Script = script;
			Target = target;
		}
		public string Script { get;  }

		public CustomScriptTarget Target { get; }
	}
}
