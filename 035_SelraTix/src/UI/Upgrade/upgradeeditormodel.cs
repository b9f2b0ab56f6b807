/*
 * Wraps one row of the Upgrade table so an editor can bind to its columns. Each property reads and
 * writes a named cell of Row and raises a change notification. UpgradeCode and ActionProperty go
 * through the validated setter from the base class. The boolean properties do not store anything
 * of their own: each one reads or flips a single flag bit inside the integer Attributes cell and
 * leaves the other bits as they are.
 */
using Microsoft.Win32;
using System;
using System.Runtime.CompilerServices;

namespace SelraTix.UI.Upgrade
{
  using Commons;
  using Database;
  using Events;
  using Models;
  using Msi.Builder;
  using Presentation;
  using Properties;
  using Services;
  using ViewModels;

  public class UpgradeEditorModel : GenericSmartUIEditorModel
  {
    public UpgradeEditorModel(MsiDataRow row) : base(row)
    {
    }

    /// <summary>
    /// The name given to the attribute and the name passed to SetPropertyWithValidaton are both
    /// "UpgradeCode"; keep them identical when renaming.
    /// </summary>
    [PropertyValidator("UpgradeCode", Validator = typeof(FieldRequiredValidator), Error = "UpgradeCode is required")]
    public object UpgradeCode
    {
      get => Row["UpgradeCode"].Value;
      set
      {
        SetPropertyWithValidaton(val => Row["UpgradeCode"].Value = value, value, "UpgradeCode");
      }
    }

    /// <summary>
    /// Plain pass-through with no validation; whatever object the binding supplies is stored in the
    /// cell unchanged.
    /// </summary>
    public object VersionMin
    {
      get => Row["VersionMin"].Value;
      set
      {
        Row["VersionMin"].Value = value;
        OnPropertyChanged("VersionMin");
      }
    }

    public object VersionMax
    {
      get => Row["VersionMax"].Value;
      set
      {
        Row["VersionMax"].Value = value;
        OnPropertyChanged("VersionMax");
      }
    }

    /// <summary>
    /// Raw integer holding every flag that the boolean properties below read and modify.
    /// </summary>
    public object Attributes
    {
      get => Row["Attributes"].Value;
      set
      {
        Row["Attributes"].Value = value;
        OnPropertyChanged("Attributes");
      }
    }

    public bool IsDetectOnly
    {
      // Convert.ToInt32 turns a null cell into 0, so every flag reads false on an empty row; a
      // cell holding non-numeric text makes this getter throw.
      get => ((MsiDatabaseConstants.UpgradeAttributes)Convert.ToInt32(Row["Attributes"].Value)).HasFlag(MsiDatabaseConstants.UpgradeAttributes.msidbUpgradeAttributesOnlyDetect);
      set
      {
        // Setting true ORs in the flag and setting false ANDs with its complement. Starting from
        // 0, true gives exactly the flag value and a later false brings it back to 0; any other
        // bits already set survive both steps.
        if (value)
        {
          var current = Convert.ToInt32(Row["Attributes"].Value);
          Row["Attributes"].Value = current | (int)MsiDatabaseConstants.UpgradeAttributes.msidbUpgradeAttributesOnlyDetect;
        }
        else
        {
          var current = Convert.ToInt32(Row["Attributes"].Value);
          Row["Attributes"].Value = current & ~(int)MsiDatabaseConstants.UpgradeAttributes.msidbUpgradeAttributesOnlyDetect;
        }
        // Only the name "IsDetectOnly" is raised here, not "Attributes", even though the
        // Attributes cell has changed.
        OnPropertyChanged("IsDetectOnly");
      }
    }

    /// <summary>
    /// Ignore remove failure: bit 4 of Attributes, toggled the same way as IsDetectOnly.
    /// </summary>
    public bool IsIgnoreRemoveFailure
    {
      get => ((MsiDatabaseConstants.UpgradeAttributes)Convert.ToInt32(Row["Attributes"].Value)).HasFlag(MsiDatabaseConstants.UpgradeAttributes.msidbUpgradeAttributesIgnoreRemoveFailure);
      set
      {
        if (value)
        {
          var current = Convert.ToInt32(Row["Attributes"].Value);
          Row["Attributes"].Value = current | (int)MsiDatabaseConstants.UpgradeAttributes.msidbUpgradeAttributesIgnoreRemoveFailure;
        }
        else
        {
          var current = Convert.ToInt32(Row["Attributes"].Value);
          Row["Attributes"].Value = current & ~(int)MsiDatabaseConstants.UpgradeAttributes.msidbUpgradeAttributesIgnoreRemoveFailure;
        }
        OnPropertyChanged("IsIgnoreRemoveFailure");
      }
    }

    /// <summary>
    /// Same pattern over the minimum-inclusive bit; clearing it keeps any other flag, such as
    /// detect-only, that is already set.
    /// </summary>
    public bool IsVersionMinInclusive
    {
      get => ((MsiDatabaseConstants.UpgradeAttributes)Convert.ToInt32(Row["Attributes"].Value)).HasFlag(MsiDatabaseConstants.UpgradeAttributes.msidbUpgradeAttributesVersionMinInclusive);
      set
      {
        if (value)
        {
          var current = Convert.ToInt32(Row["Attributes"].Value);
          Row["Attributes"].Value = current | (int)MsiDatabaseConstants.UpgradeAttributes.msidbUpgradeAttributesVersionMinInclusive;
        }
        else
        {
          var current = Convert.ToInt32(Row["Attributes"].Value);
          Row["Attributes"].Value = current & ~(int)MsiDatabaseConstants.UpgradeAttributes.msidbUpgradeAttributesVersionMinInclusive;
        }
        OnPropertyChanged("IsVersionMinInclusive");
      }
    }

    /// <summary>
    /// Maximum version inclusive: bit 512.
    /// </summary>
    public bool IsVersionMaxInclusive
    {
      get => ((MsiDatabaseConstants.UpgradeAttributes)Convert.ToInt32(Row["Attributes"].Value)).HasFlag(MsiDatabaseConstants.UpgradeAttributes.msidbUpgradeAttributesVersionMaxInclusive);
      set
      {
        if (value)
        {
          var current = Convert.ToInt32(Row["Attributes"].Value);
          Row["Attributes"].Value = current | (int)MsiDatabaseConstants.UpgradeAttributes.msidbUpgradeAttributesVersionMaxInclusive;
        }
        else
        {
          var current = Convert.ToInt32(Row["Attributes"].Value);
          Row["Attributes"].Value = current & ~(int)MsiDatabaseConstants.UpgradeAttributes.msidbUpgradeAttributesVersionMaxInclusive;
        }
        OnPropertyChanged("IsVersionMaxInclusive");
      }
    }

    /// <summary>
    /// Languages exclusive: bit 1024.
    /// </summary>
    public bool IsLanguagesExclusive
    {
      // Same bit-toggle pattern as the others, applied to the languages-exclusive flag.
      get => ((MsiDatabaseConstants.UpgradeAttributes)Convert.ToInt32(Row["Attributes"].Value)).HasFlag(MsiDatabaseConstants.UpgradeAttributes.msidbUpgradeAttributesLanguagesExclusive);
      set
      {
        if (value)
        {
          var current = Convert.ToInt32(Row["Attributes"].Value);
          Row["Attributes"].Value = current | (int)MsiDatabaseConstants.UpgradeAttributes.msidbUpgradeAttributesLanguagesExclusive;
        }
        else
        {
          var current = Convert.ToInt32(Row["Attributes"].Value);
          Row["Attributes"].Value = current & ~(int)MsiDatabaseConstants.UpgradeAttributes.msidbUpgradeAttributesLanguagesExclusive;
        }
        OnPropertyChanged("IsLanguagesExclusive");
      }
    }

    /// <summary>
    /// Required like UpgradeCode. The view model also copies this value into SecureCustomProperties
    /// when a row is inserted, and removes it from there when the row is deleted.
    /// </summary>
    [PropertyValidator("ActionProperty", Validator = typeof(FieldRequiredValidator), Error = "ActionProperty is required")]
    public object ActionProperty
    {
      get => Row["ActionProperty"].Value;
      set => SetPropertyWithValidaton(val => Row["ActionProperty"].Value = value, value, "ActionProperty");
    }
  }
}
