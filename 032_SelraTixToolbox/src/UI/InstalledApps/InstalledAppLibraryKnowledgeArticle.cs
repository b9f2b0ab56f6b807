/*
 * Wraps a library knowledge article as a bindable view model. The constructor copies the article's
 * five values into fields whose generated observable properties feed bindings, and Description
 * joins three of them into one display line.
 */
using System;
using SelraTix.AppLibrary;

namespace SelraTix.Toolbox.UI.InstalledApps
{
    using CommunityToolkit.Mvvm.ComponentModel;

    internal partial class InstalledAppLibraryKnowledgeArticle : ObservableObject
    {
        [ObservableProperty]
        private string _name;

        [ObservableProperty]
        private string _version;

        [ObservableProperty]
        private string _vendor;

        [ObservableProperty]
        private string _author;

        [ObservableProperty]
        private string _link;

        public InstalledAppLibraryKnowledgeArticle(AppLibraryKnowledgeArticle article) {
            // The backing fields are assigned rather than the generated properties, so no change
            // notifications are raised during construction.
            this._name = article.Name;
            this._version = article.Version;
            this._vendor = article.Vendor;
            this._author = article.Author;
            this._link = article.Link;
        }

        public string Description
        {
            get
            {
                return $"Version: {this.Version} | Vendor: {this.Vendor} | Author: {this.Author}";
            }
        }
    }
}
