/*
 * Plain settable text properties filled by the client's case-insensitive JSON deserialization. Of
 * these, the search service reads only Name, and it indexes articles by a normalized form of it.
 */
using System;

namespace SelraTix.AppLibrary
{
    public class AppLibraryKnowledgeArticle
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string SearchName { get; set; }

        public string Version { get; set; }

        public string Vendor { get; set; }

        public string Type { get; set; }

        public string Os_type { get; set; }

        public string Guide_type { get; set; }

        public string Author { get; set; }

        public string Submitted_by { get; set; }

        public string Added { get; set; }

        public string Link { get; set; }
    }
}
