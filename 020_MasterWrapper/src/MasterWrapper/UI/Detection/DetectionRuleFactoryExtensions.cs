/*
 * Finds the first registered detection rule factory for an input type, chosen either by the
 * generic type argument or by a runtime Type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MasterWrapper.UI.Detection;

internal static class DetectionRuleFactoryExtensions
{
    public static IDetectionRuleFactory<TInput>? GetFactory<TInput>(this IEnumerable<IDetectionRuleFactory> factories)
    {
        return factories.OfType<IDetectionRuleFactory<TInput>>().FirstOrDefault();
    }

    public static IDetectionRuleFactory? GetFactory(this IEnumerable<IDetectionRuleFactory> factories, Type inputType)
    {
        // Closes the open factory interface over inputType so each factory's runtime type can be
        // tested against it.
        var closedType = typeof(IDetectionRuleFactory<>).MakeGenericType([inputType]);
        return factories.FirstOrDefault(f => closedType.IsAssignableFrom(f.GetType()));
    }
}
