namespace SelraTix.Models
{
    using SelraTix.Commons;
    using SelraTix.Presentation;
    using SelraTix.Templates;
    using System.Collections.Generic;

    /// <summary>
    /// Represents a model for a template registry.
    /// </summary>
    /// <seealso cref="SelraTix.Presentation.NotifyPropertyChangedSupport" />
    public class TemplateRegistryModel : NotifyPropertyChangedSupport
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TemplateRegistryModel"/> class.
        /// </summary>
        /// <param name="templateRegistry">The template registry.</param>
        /// <param name="templateName">Name of the template.</param>
        public TemplateRegistryModel(TemplateRegistry templateRegistry, string templateName)
        {
            // The model wraps this instance rather than copying it, so every setter writes through
            // to the caller's object before saving it to the template.
            this.TemplateRegistry = templateRegistry;
            this.TemplateName = templateName;
        }

        /// <summary>
        /// Gets the name of the template.
        /// </summary>
        public string TemplateName { get; }

        /// <summary>
        /// Gets the template registry.
        /// </summary>
        public TemplateRegistry TemplateRegistry { get; }

        /// <summary>
        /// Gets or sets the registry.
        /// </summary>
        public string Registry
        {
            // The getter reads straight from the wrapped TemplateRegistry, so edits made to that
            // object elsewhere show here without a change notification.
            get
            {
                return this.TemplateRegistry.Registry;
            }

            set
            {
                this.TemplateRegistry.Registry = value;
                // Each edit re-saves the whole entry to the named template right away rather than
                // waiting for an explicit save, so a change is persisted even if the dialog is
                // later cancelled.
                DependencyManager.Find<TemplateConfigManager>().AddRegistriesToTemplate(new List<TemplateRegistry> { this.TemplateRegistry }, this.TemplateName);
                // Notification is raised only after the template has been updated, so listeners
                // see the persisted value.
                this.OnPropertyChanged(nameof(this.Registry));
            }
        }

        /// <summary>
        /// Gets or sets the root registry flag.
        /// </summary>
        public int Root
        {
            get
            {
                return this.TemplateRegistry.Root;
            }

            set
            {
                this.TemplateRegistry.Root = value;
                // The Root change is saved to the template before notifying, the same as the other
                // setters; any new setter should keep this write, save, notify order.
                DependencyManager.Find<TemplateConfigManager>().AddRegistriesToTemplate(new List<TemplateRegistry> { this.TemplateRegistry }, this.TemplateName);
                this.OnPropertyChanged(nameof(this.Root));
            }
        }

        /// <summary>
        /// Gets or sets the registry name.
        /// </summary>
        public string Name
        {
            get
            {
                return this.TemplateRegistry.Name;
            }

            set
            {
                this.TemplateRegistry.Name = value;
                DependencyManager.Find<TemplateConfigManager>().AddRegistriesToTemplate(new List<TemplateRegistry> { this.TemplateRegistry }, this.TemplateName);
                this.OnPropertyChanged(nameof(this.Name));
            }
        }

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        public string Key
        {
            get
            {
                return this.TemplateRegistry.Key;
            }

            set
            {
                this.TemplateRegistry.Key = value;
                DependencyManager.Find<TemplateConfigManager>().AddRegistriesToTemplate(new List<TemplateRegistry> { this.TemplateRegistry }, this.TemplateName);
                this.OnPropertyChanged(nameof(this.Key));
            }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public string Value
        {
            get
            {
                return this.TemplateRegistry.Value;
            }

            set
            {
                this.TemplateRegistry.Value = value;
                DependencyManager.Find<TemplateConfigManager>().AddRegistriesToTemplate(new List<TemplateRegistry> { this.TemplateRegistry }, this.TemplateName);
                this.OnPropertyChanged(nameof(this.Value));
            }
        }

        /// <summary>
        /// Gets or sets the component.
        /// </summary>
        public string Component_
        {
            get
            {
                return this.TemplateRegistry.Component_;
            }

            set
            {
                this.TemplateRegistry.Component_ = value;
                DependencyManager.Find<TemplateConfigManager>().AddRegistriesToTemplate(new List<TemplateRegistry> { this.TemplateRegistry }, this.TemplateName);
                this.OnPropertyChanged(nameof(this.Component_));
            }
        }
    }
}
