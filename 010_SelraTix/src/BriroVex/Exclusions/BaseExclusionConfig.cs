/*
 * Loads a list of path exclusions through the AbstractConfig base and keeps only entries whose
 * Path passes IsNotEmpty. Each kept entry is wrapped in an ExpandedExclusion and put in either a
 * capture-time set or a build-time set. Subclasses supply the matching rule in IsExcluded, and
 * IsExcludedAtCapture and IsExcludedAtBuild apply it to their own set. The three cached sets are
 * rebuilt only by the constructor, ReloadFromSource and ReplaceExclusions, so Add and Remove
 * change and save Config without touching them.
 */
namespace BriroVex.Exclusions
{
    using SelraTix.Commons;
    using SelraTix.Commons.Config;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public abstract class BaseExclusionConfig : AbstractConfig<ExclusionsXml, string>
    {
        private readonly string path;

        public BaseExclusionConfig(string xmlPathOnDisk) : base(xmlPathOnDisk, new OnDiskXmlSerializer<ExclusionsXml>())
        {
            path = xmlPathOnDisk;
            Init();
        }

        private void Init()
        {
            Exclusions = Config.Exclusions
                .Where(exc => exc.Path.IsNotEmpty())
                .Select(exc => new ExpandedExclusion(exc)).ToList();
            ExcludeAtCapture = Exclusions
                .Where(e => e.ExcludeAtCapture)
                .ToList()
                .AsReadOnly();
            // Except compares by reference here, and every wrapper is a new object, so this is
            // every kept entry whose ExcludeAtCapture is false.
            ExcludeAtBuild = Exclusions
                .Except(ExcludeAtCapture)
                .ToList()
                .AsReadOnly();
        }

        public void Add(Exclusion exclusion)
        {
            Config.Exclusions.Add(exclusion);
            Save();
        }

        public void Remove(Exclusion exclusion)
        {
            // Matches on ordinal Path equality and removes only the first hit; when nothing
            // matches, nothing is saved.
            var toRemove = Config.Exclusions.Where(exc => exc.Path != null && exc.Path.Equals(exclusion.Path)).FirstOrDefault();
            if (toRemove != null)
            {
                Config.Exclusions.Remove(toRemove);
                Save();
            }
        }

        public override void ReloadFromSource()
        {
            base.ReloadFromSource();
            Init();
        }

        public void ReplaceExclusions(IEnumerable<Exclusion> newExclusions)
        {
            // Replaces the list in memory only; nothing is saved here.
            Config.Exclusions = newExclusions.ToList();
            Init();
        }

        protected abstract bool IsExcluded(string path, ExpandedExclusion exclusion);

        public bool IsExcludedAtCapture(string path)
        {
            // Any gives false when the set is empty, so an empty set excludes nothing.
            return ExcludeAtCapture.Any(e => IsExcluded(path, e));
        }

        public bool IsExcludedAtBuild(string path)
        {
            return ExcludeAtBuild.Any(e => IsExcluded(path, e));
        }        

        public IReadOnlyCollection<ExpandedExclusion> Exclusions { get; private set; }

        public IReadOnlyCollection<ExpandedExclusion> ExcludeAtCapture { get; private set; }

        public IReadOnlyCollection<ExpandedExclusion> ExcludeAtBuild { get; private set; }
    }
}
