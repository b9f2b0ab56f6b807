/*
 * Two binding wrappers over template objects. TemplatePowerShellPropertyModel writes Path, Name
 * and Result into the wrapped TemplatePowerShellProperty and raises change notifications, without
 * calling TemplateConfigManager. TemplatePropertyModel does the same for Name, Value, Action and
 * ApplyOn on a TemplateProperty. After each write it also passes the object as a one-item list to
 * AddPropertiesToTemplate for TemplateName, before notifying.
 */
using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.Templates;

namespace SelraTix.Models
{
    public class TemplatePowerShellPropertyModel : NotifyPropertyChangedSupport
    {
        public TemplatePowerShellPropertyModel(TemplatePowerShellProperty templateProperty)
        {
            this.PowerShellProperty = templateProperty;
        }

        public TemplatePowerShellProperty PowerShellProperty { get; }

        public string Path
        {
            get
            {
                return this.PowerShellProperty.Path;
            }
            // Only the wrapped object changes here; nothing is handed to a config manager, so
            // storing it is left to whoever holds PowerShellProperty.
            set
            {
                this.PowerShellProperty.Path = value;
                OnPropertyChanged(nameof(Path));
            }
        }

        public string Name
        {
            get
            {
                return this.PowerShellProperty.Name;
            }
            set
            {
                this.PowerShellProperty.Name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public string Result
        {
            get
            {
                return this.PowerShellProperty.Result;
            }
            set
            {
                this.PowerShellProperty.Result = value;
                OnPropertyChanged(nameof(Result));
            }
        }
    }

    public class TemplatePropertyModel : NotifyPropertyChangedSupport
    {
        /// <summary>
        /// templateName picks the template that each setter below passes to
        /// AddPropertiesToTemplate.
        /// </summary>
        public TemplatePropertyModel(TemplateProperty templateProperty, string templateName)
        {
            this.TemplateProperty = templateProperty;
            this.TemplateName = templateName;
        }

        public string TemplateName { get; }

        public TemplateProperty TemplateProperty { get; }

        public string Name
        {
            get
            {
                return this.TemplateProperty.Name;
            }
            set
            {
                // The object is updated before it is passed on, so the manager receives the new
                // Name together with the unchanged Value, Action and ApplyOn.
                this.TemplateProperty.Name = value;
                DependencyManager.Find<TemplateConfigManager>().AddPropertiesToTemplate(new System.Collections.Generic.List<TemplateProperty> { this.TemplateProperty }, this.TemplateName);
                OnPropertyChanged(nameof(Name));
            }
        }

        public string Value
        {
            get
            {
                return this.TemplateProperty.Value;
            }
            set
            {
                this.TemplateProperty.Value = value;
                DependencyManager.Find<TemplateConfigManager>().AddPropertiesToTemplate(new System.Collections.Generic.List<TemplateProperty> { this.TemplateProperty }, this.TemplateName);
                OnPropertyChanged(nameof(Value));
            }
        }

        public string Action
        {
            get
            {
                return this.TemplateProperty.Action;
            }
            set
            {
                // As with Name, the call comes before OnPropertyChanged, so listeners hear of the
                // change only after AddPropertiesToTemplate returns.
                this.TemplateProperty.Action = value;
                DependencyManager.Find<TemplateConfigManager>().AddPropertiesToTemplate(new System.Collections.Generic.List<TemplateProperty> { this.TemplateProperty }, this.TemplateName);
                OnPropertyChanged(nameof(Action));
            }
        }

        public string ApplyOn
        {
            get
            {
                return this.TemplateProperty.ApplyOn;
            }
            set
            {
                // ApplyOn follows the same write, pass, notify order; a throwing call leaves the
                // object changed with no notification.
                this.TemplateProperty.ApplyOn = value;
                DependencyManager.Find<TemplateConfigManager>().AddPropertiesToTemplate(new System.Collections.Generic.List<TemplateProperty> { this.TemplateProperty }, this.TemplateName);
                OnPropertyChanged(nameof(ApplyOn));
            }
        }
    }
}
