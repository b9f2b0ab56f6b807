using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace SelraTix.Msix.Package
{
	[Serializable()]
	[GeneratedCode("xsd", "4.8.3928.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/foundation/windows10/restrictedcapabilities/3")]
	[XmlRoot(Namespace = "http://schemas.microsoft.com/appx/manifest/foundation/windows10/restrictedcapabilities/3", IsNullable = false)]
	public class MigrationProgIds
	{

		private string[] migrationProgIdField;

		[XmlElement("MigrationProgId")]
		public string[] MigrationProgId
		{
			get
			{
				return this.migrationProgIdField;
			}
			set
			{
				this.migrationProgIdField = value;
			}
		}
	}

	[Serializable()]
	[GeneratedCode("xsd", "4.8.3928.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/4")]
	[XmlRoot("MainPackageDependency", Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/4", IsNullable = false)]
	public class MainPackageDependency1
	{

		private string nameField;

		private string publisherField;

		[XmlAttribute()]
		public string Name
		{
			get
			{
				return this.nameField;
			}
			set
			{
				this.nameField = value;
			}
		}

		[XmlAttribute()]
		public string Publisher
		{
			get
			{
				return this.publisherField;
			}
			set
			{
				this.publisherField = value;
			}
		}
	}

	[Serializable()]
	[GeneratedCode("xsd", "4.8.3928.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/4")]
	[XmlRoot(Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/4", IsNullable = false)]
	public class KindMap
	{

		private KindMapKind[] kindField;

		[XmlElement("Kind")]
		public KindMapKind[] Kind
		{
			get
			{
				return this.kindField;
			}
			set
			{
				this.kindField = value;
			}
		}
	}

	[Serializable()]
	[GeneratedCode("xsd", "4.8.3928.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/4")]
	public class CT_LoopbackAccessRules
	{

		private CT_LoopbackAccessRulesRule[] ruleField;

		[XmlElement("Rule")]
		public CT_LoopbackAccessRulesRule[] Rule
		{
			get
			{
				return this.ruleField;
			}
			set
			{
				this.ruleField = value;
			}
		}
	}

	[Serializable()]
	[GeneratedCode("xsd", "4.8.3928.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/4")]
	public class CT_LoopbackAccessRulesRule
	{

		private ST_LoopbackAccessDirection directionField;

		private string packageFamilyNameField;

		[XmlAttribute()]
		public ST_LoopbackAccessDirection Direction
		{
			get
			{
				return this.directionField;
			}
			set
			{
				this.directionField = value;
			}
		}

		[XmlAttribute()]
		public string PackageFamilyName
		{
			get
			{
				return this.packageFamilyNameField;
			}
			set
			{
				this.packageFamilyNameField = value;
			}
		}
	}

	[Serializable()]
	[GeneratedCode("xsd", "4.8.3928.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlType(Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/4")]
	public class CT_SharedFonts
	{

		private CT_SharedFontsFont[] fontField;

		[XmlElement("Font")]
		public CT_SharedFontsFont[] Font
		{
			get
			{
				return this.fontField;
			}
			set
			{
				this.fontField = value;
			}
		}
	}

	[Serializable()]
	[GeneratedCode("xsd", "4.8.3928.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/4")]
	[XmlRoot("Capability", Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/4", IsNullable = false)]
	public class Capability7
	{

		private ST_Capability_Uap_4 nameField;

		[XmlAttribute()]
		public ST_Capability_Uap_4 Name
		{
			get
			{
				return this.nameField;
			}
			set
			{
				this.nameField = value;
			}
		}
	}

	[Serializable()]
	[GeneratedCode("xsd", "4.8.3928.0")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/4")]
	[XmlRoot(Namespace = "http://schemas.microsoft.com/appx/manifest/uap/windows10/4", IsNullable = false)]
	public class CustomCapability
	{

		private string nameField;

		[XmlAttribute()]
		public string Name
		{
			get
			{
				return this.nameField;
			}
			set
			{
				this.nameField = value;
			}
		}
	}


}
