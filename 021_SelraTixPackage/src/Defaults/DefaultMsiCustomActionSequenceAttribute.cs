/*
 * Marks a field or property as defaulting to MsiCustomActionSequence.EndOfExecution through the
 * DefaultValueAttribute base constructor.
 */
using System;

namespace SelraTix.Package.Defaults;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
public class DefaultMsiCustomActionSequenceAttribute() : DefaultValueAttribute(MsiCustomActionSequence.EndOfExecution);
