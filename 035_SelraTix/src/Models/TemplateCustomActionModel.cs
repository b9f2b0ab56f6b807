/*
 * Wraps one TemplateCustomAction from a named template for data binding. Each of the six editable
 * properties reads through to the wrapped object. Its setter writes the value into that object,
 * passes the object as a one-item list under TemplateName to the TemplateConfigManager found
 * through DependencyManager, and then raises the change notification. Nothing is cached here, so
 * the wrapped object holds all the state.
 */
using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.Templates;
using System;
using System.Collections.Generic;

namespace SelraTix.Models
{
    public class TemplateCustomActionModel : NotifyPropertyChangedSupport
    {
        /// <summary>
        /// Both values are fixed for the model's life; templateName selects the template that every
        /// setter passes to AddCustomActionsToTemplate.
        /// </summary>
        public TemplateCustomActionModel(TemplateCustomAction templateCustomAction, string templateName)
        {
            this.TemplateCustomAction = templateCustomAction;
            this.TemplateName = templateName;
        }

        public string TemplateName { get; }

        public TemplateCustomAction TemplateCustomAction { get; }

        public string Action
        {
            get
            {
                return this.TemplateCustomAction.Action;
            }
            set
            {
                // The object is changed before the call, so the manager receives the new value.
                // Notification comes only after the call returns, so if the call throws the object
                // stays changed but no change event is raised.
                this.TemplateCustomAction.Action = value;
                DependencyManager.Find<TemplateConfigManager>().AddCustomActionsToTemplate(new List<TemplateCustomAction> { this.TemplateCustomAction }, TemplateName);
                OnPropertyChanged(nameof(Action));
            }
        }

        public int Type
        {
            get
            {
                return this.TemplateCustomAction.Type;
            }
            set
            {
                this.TemplateCustomAction.Type = value;
                DependencyManager.Find<TemplateConfigManager>().AddCustomActionsToTemplate(new List<TemplateCustomAction> { this.TemplateCustomAction }, TemplateName);
                OnPropertyChanged(nameof(Type));
            }
        }

        public string Source
        {
            get
            {
                return this.TemplateCustomAction.Source;
            }
            set
            {
                this.TemplateCustomAction.Source = value;
                DependencyManager.Find<TemplateConfigManager>().AddCustomActionsToTemplate(new List<TemplateCustomAction> { this.TemplateCustomAction }, TemplateName);
                OnPropertyChanged(nameof(Source));
            }
        }

        public string Target
        {
            get
            {
                return this.TemplateCustomAction.Target;
            }
            set
            {
                this.TemplateCustomAction.Target = value;
                DependencyManager.Find<TemplateConfigManager>().AddCustomActionsToTemplate(new List<TemplateCustomAction> { this.TemplateCustomAction }, TemplateName);
                OnPropertyChanged(nameof(Target));
            }
        }

        public int SequenceNumber
        {
            get
            {
                return this.TemplateCustomAction.SequenceNumber;
            }
            set
            {
                // Same order as the other setters: write the int, pass the whole object with its
                // other fields unchanged, then notify.
                this.TemplateCustomAction.SequenceNumber = value;
                DependencyManager.Find<TemplateConfigManager>().AddCustomActionsToTemplate(new List<TemplateCustomAction> { this.TemplateCustomAction }, TemplateName);
                OnPropertyChanged(nameof(SequenceNumber));
            }
        }

        public string SequenceCondition
        {
            get
            {
                return this.TemplateCustomAction.SequenceCondition;
            }
            set
            {
                this.TemplateCustomAction.SequenceCondition = value;
                DependencyManager.Find<TemplateConfigManager>().AddCustomActionsToTemplate(new List<TemplateCustomAction> { this.TemplateCustomAction }, TemplateName);
                OnPropertyChanged(nameof(SequenceCondition));
            }
        }
    }
}
