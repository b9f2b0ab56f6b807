/*
 * Adapts a Template's summary information into bindable properties for the template editor UI.
 * Each property reads straight from the wrapped template's SummaryInformation object and keeps no
 * copy of its own. Each setter runs the same three steps: write the new value into
 * SummaryInformation, raise PropertyChanged under the property's name, then pass the whole
 * template to TemplateManager.SaveSummaryInformation. As a result, editing one field saves the
 * template's summary information on every assignment, with no batching.
 */
using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.Templates;

namespace SelraTix.UI.Templates
{
    public class TemplateSummaryInformationModel : NotifyPropertyChangedSupport
    {
        /// <summary>
        /// The template whose SummaryInformation every getter reads and every setter changes in
        /// place.
        /// </summary>
        Template underlyingTemplate;

        /// <summary>
        /// The template must not be null, because its SummaryInformation is read at once.
        /// </summary>
        public TemplateSummaryInformationModel(Template template)
        {
            this.underlyingTemplate = template;
            // An empty TemplateSummaryInformation is attached when none exists, so the getters and
            // setters below can reach its fields without null checks, as long as nothing later
            // sets it back to null.
            if (this.underlyingTemplate.SummaryInformation == null)
            {
                this.underlyingTemplate.SummaryInformation = new TemplateSummaryInformation();
            }
        }

        public string Title
        {
            get
            {
                return underlyingTemplate.SummaryInformation.Title;
            }
            set
            {
                // The value is stored before the notification and the save, so both see the new
                // value. Nothing compares it with the old value, so assigning the same text again
                // still notifies and saves.
                underlyingTemplate.SummaryInformation.Title = value;
                OnPropertyChanged("Title");
                // The TemplateManager is looked up through DependencyManager on every set, so one
                // must be resolvable there whenever a setter runs, including during binding
                // updates.
                DependencyManager.Find<TemplateManager>().SaveSummaryInformation(underlyingTemplate);
            }
        }

        public string Subject
        {
            get
            {
                return underlyingTemplate.SummaryInformation.Subject;
            }
            set
            {
                underlyingTemplate.SummaryInformation.Subject = value;
                // The name string passed to OnPropertyChanged must match the property name
                // exactly, or bound controls will not refresh.
                OnPropertyChanged("Subject");
                DependencyManager.Find<TemplateManager>().SaveSummaryInformation(underlyingTemplate);
            }
        }

        public string Author
        {
            get
            {
                return underlyingTemplate.SummaryInformation.Author;
            }
            set
            {
                underlyingTemplate.SummaryInformation.Author = value;
                OnPropertyChanged("Author");
                DependencyManager.Find<TemplateManager>().SaveSummaryInformation(underlyingTemplate);
            }
        }

        public string Keywords
        {
            get
            {
                return underlyingTemplate.SummaryInformation.Keywords;
            }
            set
            {
                underlyingTemplate.SummaryInformation.Keywords = value;
                OnPropertyChanged("Keywords");
                DependencyManager.Find<TemplateManager>().SaveSummaryInformation(underlyingTemplate);
            }
        }

        public string Comments
        {
            get
            {
                return underlyingTemplate.SummaryInformation.Comments;
            }
            set
            {
                underlyingTemplate.SummaryInformation.Comments = value;
                OnPropertyChanged("Comments");
                DependencyManager.Find<TemplateManager>().SaveSummaryInformation(underlyingTemplate);
            }
        }

        /// <summary>
        /// A nullable int, so null clears the value and is stored and saved like any other number.
        /// </summary>
        public int? Security
        {
            get
            {
                return underlyingTemplate.SummaryInformation.Security;
            }
            set
            {
                underlyingTemplate.SummaryInformation.Security = value;
                OnPropertyChanged("Security");
                DependencyManager.Find<TemplateManager>().SaveSummaryInformation(underlyingTemplate);
            }
        }

        public int? ImageType
        {
            get
            {
                return underlyingTemplate.SummaryInformation.ImageType;
            }
            set
            {
                underlyingTemplate.SummaryInformation.ImageType = value;
                OnPropertyChanged("ImageType");
                DependencyManager.Find<TemplateManager>().SaveSummaryInformation(underlyingTemplate);
            }
        }

        public string Language
        {
            get
            {
                return underlyingTemplate.SummaryInformation.Language;
            }
            set
            {
                underlyingTemplate.SummaryInformation.Language = value;
                OnPropertyChanged("Language");
                DependencyManager.Find<TemplateManager>().SaveSummaryInformation(underlyingTemplate);
            }
        }

        /// <summary>
        /// Same write, notify and save sequence as the string properties, applied to a nullable
        /// int.
        /// </summary>
        public int? CodePage
        {
            get
            {
                return underlyingTemplate.SummaryInformation.CodePage;
            }
            set
            {
                underlyingTemplate.SummaryInformation.CodePage = value;
                OnPropertyChanged("CodePage");
                DependencyManager.Find<TemplateManager>().SaveSummaryInformation(underlyingTemplate);
            }
        }

        public int? Schema
        {
            get
            {
                return underlyingTemplate.SummaryInformation.Schema;
            }
            set
            {
                underlyingTemplate.SummaryInformation.Schema = value;
                OnPropertyChanged("Schema");
                DependencyManager.Find<TemplateManager>().SaveSummaryInformation(underlyingTemplate);
            }
        }

        /// <summary>
        /// This value is kept as a string rather than a bool, so the model passes along whatever
        /// text it is given without checking it.
        /// </summary>
        public string RequiresElevatedPrivileges
        {
            get
            {
                return underlyingTemplate.SummaryInformation.RequiresElevatedPrivileges;
            }
            set
            {
                underlyingTemplate.SummaryInformation.RequiresElevatedPrivileges = value;
                // If this long literal differed even slightly from the property name, the change
                // would be saved but the UI binding would not update.
                OnPropertyChanged("RequiresElevatedPrivileges");
                DependencyManager.Find<TemplateManager>().SaveSummaryInformation(underlyingTemplate);
            }
        }

        public string ApplyOn
        {
            get
            {
                return underlyingTemplate.SummaryInformation.ApplyOn;
            }
            set
            {
                // Like every other setter, this assignment triggers a full save of the template's
                // summary information.
                underlyingTemplate.SummaryInformation.ApplyOn = value;
                OnPropertyChanged("ApplyOn");
                DependencyManager.Find<TemplateManager>().SaveSummaryInformation(underlyingTemplate);
            }
        }
    }
}
