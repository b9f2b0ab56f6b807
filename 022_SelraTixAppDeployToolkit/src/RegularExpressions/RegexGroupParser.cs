using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit.RegularExpressions
{
    public class RegexGroupParser<T>
    {
        #region Constructors
        /// <summary>
        /// transformation needs a public parameterless constructor, and the created object must
        /// implement IValueTransformation&lt;T&gt; or the cast throws InvalidCastException.
        /// </summary>
        public RegexGroupParser(string regexPattern, int[] regexGroups, [DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicParameterlessConstructor)] Type transformation = null)
        {
            RegexPattern = new Regex(regexPattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
            RegexGroups = regexGroups;

            if (transformation is not null)
            {
                Transformation = (IValueTransformation<T>)Activator.CreateInstance(transformation);
            }
            else
            {
                // The double cast compiles for any T but only succeeds at run time when
                // StringTransformation implements IValueTransformation<T>.
                Transformation = (IValueTransformation<T>)(object)new StringTransformation();
            }
        }
        #endregion

        #region Properties

        public Regex RegexPattern { get; }

        public int[] RegexGroups { get; }

        public IValueTransformation<T> Transformation { get; }
        #endregion

        #region Methods

        public T Read(string content)
        {
            return Read(content, out _);
        }

        public T ReadWithNull(string content)
        {
            return ReadWithNull(content, out _);
        }

        /// <summary>
        /// With no match the transformation still runs, on an empty string, so the caller gets its
        /// fallback value; match reports which case happened.
        /// </summary>
        public T Read(string content, out bool match)
        {
            Match searchResult = RegexPattern.Match(content);

            string val = string.Empty;
            match = searchResult.Success;

            if (match)
            {
                // A listed group that took no part contributes an empty string. Example: groups
                // {2} with the filter pattern on "$filterApplication = @(x)" yield "@(x)".
                val = string.Join(string.Empty, RegexGroups.Select(i => searchResult.Groups[i].Value));
            }

            return Transformation.ToDomain(val);
        }
        public T ReadWithNull(string content, out bool match)
        {
            Match searchResult = RegexPattern.Match(content);

            string val = string.Empty;
            match = searchResult.Success;

            if (match)
            {
                val = string.Join(string.Empty, RegexGroups.Select(i => searchResult.Groups[i].Value));
            }

            if (val.Equals(string.Empty))
            {
                return Transformation.ToDomain(null);
            }

            return Transformation.ToDomain(val);
        }
        public string Write(string deployFileContent, T newValue)
        {
            StringBuilder oldCapture = new StringBuilder();
            StringBuilder newCapture = new StringBuilder();
            Match searchResult = RegexPattern.Match(deployFileContent);

            if (searchResult.Success)
            {
                // Group 0, the whole match, is skipped. Example: groups "A" and "B" with
                // RegexGroups {2} and ToFile giving "C" produce oldCapture "AB" and newCapture
                // "AC".
                for (int i = 1; i < searchResult.Groups.Count; ++i)
                {
                    Group g = searchResult.Groups[i];

                    if (!RegexGroups.Contains(i))
                    {
                        newCapture.Append(searchResult.Groups[i].Value);
                    }
                    else
                    {
                        newCapture.Append(Transformation.ToFile(newValue));
                    }

                    oldCapture.Append(g.Value.SafeToString());
                }

                // Only the occurrence of the old captured text at or after the first captured group
                // is changed; an empty capture inserts the new text there.
                int from = searchResult.Groups.Cast<Group>().Skip(1).FirstOrDefault(g => g.Success)?.Index ?? searchResult.Index;
                // oldCapture leaves out any text lying between groups, so it is found only when
                // the groups are adjacent; a failed ordinal search returns the content unchanged.
                int start = deployFileContent.IndexOf(oldCapture.ToString(), from, StringComparison.Ordinal);
                if (start >= 0)
                {
                    deployFileContent = deployFileContent.Remove(start, oldCapture.Length).Insert(start, newCapture.ToString());
                }
            }

            return deployFileContent;
        }
        #endregion
    }
}
