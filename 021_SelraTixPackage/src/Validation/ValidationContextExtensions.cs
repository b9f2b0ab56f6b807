/*
 * Links DataAnnotations validation contexts into a parent chain so that nested validators can find
 * the objects that enclose them. NewChildContext stores the parent context in the child's Items.
 * GetParentContext reads that link back, and GetParentInstance follows it upward to the first
 * instance of a requested type. FindParentInstance and GetPackage are shorthands over that walk.
 */
using System.ComponentModel.DataAnnotations;
using SelraTix.Commons;

namespace SelraTix.Package.Validation
{
    internal static class ValidationContextExtensions
    {
        internal static ValidationContext NewChildContext(this ValidationContext validationContext, object objectInstance)
        {
            // The parent context is stored in the child's Items under the ValidationContext type
            // as key. GetParentContext looks it up under that same key.
            var childContext = new ValidationContext(objectInstance, validationContext, validationContext.Items);
            childContext.Items[childContext.GetType()] = validationContext;
            return childContext;
        }

        internal static ValidationContext GetParentContext(this ValidationContext validationContext)
        {
            object parentObj;
            // No entry means a root context with no parent.
            if (!validationContext.Items.TryGetValue(validationContext.GetType(), out parentObj))
            {
                return null;
            }

            return (ValidationContext)parentObj;
        }

        /// <summary>
        /// The walk starts at the parent context, so the object holding the validated member
        /// (ObjectInstance) is never itself returned.
        /// </summary>
        internal static T GetParentInstance<T>(this ValidationContext validationContext)
        {
            var parentContext = GetParentContext(validationContext);
            if (parentContext == null || parentContext.ObjectInstance == null)
            {
                // A missing parent or a null instance ends the walk with default(T), which is null
                // for reference types.
                return default(T);
            }

            var instance = parentContext.ObjectInstance;
            if (instance is T)
            {
                return (T)instance;
            }

            // Otherwise the walk moves up one level and repeats until a match is found or the root
            // is reached.
            return parentContext.GetParentInstance<T>();
        }

        /// <summary>
        /// Same walk as GetParentInstance: the nearest ancestor instance of type T, or default.
        /// </summary>
        internal static T FindParentInstance<T>(this ValidationContext validationContext)
        {
            return validationContext.GetParentInstance<T>();
        }

        /// <summary>
        /// The package (common or MSI/MSIX section) that holds the object being validated.
        /// </summary>
        internal static BasePackage GetPackage(this ValidationContext validationContext)
        {
            return validationContext.GetParentInstance<BasePackage>();
        }
    }
}
