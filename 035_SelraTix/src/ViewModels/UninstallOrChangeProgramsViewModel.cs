/*
 * Exposes the Add/Remove Programs settings kept in the MSI Property table as bindable view-model
 * properties. Each getter reads from MsiDatabaseUtils on every call, and each setter writes back
 * and then raises a change notification for its own name. No values are cached here, so the
 * database is the only state. The four yes/no options are inverted: the bound value is true when
 * the underlying ARP flag is not set. Icon resolves ARPPRODUCTICON through the Icon table and its
 * stored stream.
 */
using System;
using System.Drawing;
using System.Linq;
using SelraTix.Commands;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Presentation;

namespace SelraTix.ViewModels
{
    public class UninstallOrChangeProgramsViewModel : NotifyPropertyChangedSupport
    {
        public UninstallOrChangeProgramsViewModel()
        {
            Commands = new UninstallOrChangeProgramsCommands(this);
        }

        public void RefreshView()
        {
            // Null is passed as the property name. By the INotifyPropertyChanged convention this
            // asks bindings to re-read every property, which picks up database edits made
            // elsewhere.
            OnPropertyChanged(null);
        }

        public UninstallOrChangeProgramsCommands Commands { get; private set; }

        public bool ARPSYSTEMCOMPONENT
        {
            // Negated so the bound value reads as "shown". If ARPSYSTEMCOMPONENT is stored as
            // true, this returns false.
            get { return (!MsiDatabaseUtils.GetBoolProperty("ARPSYSTEMCOMPONENT")); }
            set
            {
                // The value is negated again before storing, so binding true writes false for
                // ARPSYSTEMCOMPONENT. This keeps get and set symmetric.
                MsiDatabaseUtils.SetBoolPropertyWithDelete("ARPSYSTEMCOMPONENT", !value);
                OnPropertyChanged("ARPSYSTEMCOMPONENT");
            }
        }

        public bool ARPNOMODIFY
        {
            get { return (!MsiDatabaseUtils.GetBoolProperty("ARPNOMODIFY")); }
            set
            {
                MsiDatabaseUtils.SetBoolPropertyWithDelete("ARPNOMODIFY", !value);
                OnPropertyChanged("ARPNOMODIFY");
            }
        }

        public bool ARPNOREPAIR
        {
            get { return (!MsiDatabaseUtils.GetBoolProperty("ARPNOREPAIR")); }
            set
            {
                MsiDatabaseUtils.SetBoolPropertyWithDelete("ARPNOREPAIR", !value);
                OnPropertyChanged("ARPNOREPAIR");
            }
        }

        public bool ARPNOREMOVE
        {
            // Uses the same inversion as the other flags: true here means removal is not blocked
            // by ARPNOREMOVE.
            get { return (!MsiDatabaseUtils.GetBoolProperty("ARPNOREMOVE")); }
            set
            {
                MsiDatabaseUtils.SetBoolPropertyWithDelete("ARPNOREMOVE", !value);
                OnPropertyChanged("ARPNOREMOVE");
            }
        }

        public object ARPCONTACT
        {
            // The text properties are passed through untouched as object, with no conversion or
            // validation in this class.
            get { return MsiDatabaseUtils.GetProperty("ARPCONTACT"); }
            set
            {
                MsiDatabaseUtils.SetPropertyWithDelete("ARPCONTACT", value);
                OnPropertyChanged("ARPCONTACT");
            }
        }

        public object ARPHELPTELEPHONE
        {
            get { return MsiDatabaseUtils.GetProperty("ARPHELPTELEPHONE"); }
            set
            {
                MsiDatabaseUtils.SetPropertyWithDelete("ARPHELPTELEPHONE", value);
                OnPropertyChanged("ARPHELPTELEPHONE");
            }
        }

        public object ARPHELPLINK
        {
            get { return MsiDatabaseUtils.GetProperty("ARPHELPLINK"); }
            set
            {
                MsiDatabaseUtils.SetPropertyWithDelete("ARPHELPLINK", value);
                OnPropertyChanged("ARPHELPLINK");

            }
        }

        public object ARPURLUPDATEINFO
        {
            get { return MsiDatabaseUtils.GetProperty("ARPURLUPDATEINFO"); }
            set
            {
                MsiDatabaseUtils.SetPropertyWithDelete("ARPURLUPDATEINFO", value);
                OnPropertyChanged("ARPURLUPDATEINFO");
            }
        }

        public object ARPURLINFOABOUT
        {
            get { return MsiDatabaseUtils.GetProperty("ARPURLINFOABOUT"); }
            set
            {
                MsiDatabaseUtils.SetPropertyWithDelete("ARPURLINFOABOUT", value);
                OnPropertyChanged("ARPURLINFOABOUT");
            }
        }

        public Icon Icon
        {
            get
            {

                // Every step below can fail to find something: the property, the Icon table, a
                // matching row or a stream. Any of these falls through to the null at the end.
                object arpProductIconValue = MsiDatabaseUtils.GetProperty("ARPPRODUCTICON");
                if (arpProductIconValue != null)
                {
                    MsiDataTable icontable = MsiDatabaseManager.GetDatabase().FindTable("Icon");
                    if (icontable != null)
                    {
                        // Both sides are lowercased before an ordinal compare, so the match
                        // ignores case. For example, ARPPRODUCTICON "App.ico" matches a row named
                        // "APP.ICO". Only the first matching row is used.
                        var iconRow = icontable.Rows.Where(x => x["Name"].ValueAsString().ToLower().Equals(arpProductIconValue.ToString().ToLower(), StringComparison.Ordinal)).FirstOrDefault();
                        if (iconRow != null)
                        {
                            // The Data cell is cast to MsiStream, so this relies on the Icon
                            // table's Data column holding a stream value.
                            MsiStream stream = (MsiStream)iconRow["Data"].Value;
                            if (stream != null)
                            {
                                var icon = Presentation.IconExtractor.ExtractIcons(stream).FirstOrDefault();
                                // The stream is closed right after extraction, on each call,
                                // because the getter re-reads it every time it runs.
                                stream.Close();
                                return icon;
                            }
                        }
                    }
                }

                // The caller gets null instead of an icon whenever the product icon cannot be
                // resolved.
                return null;
            }
        }
    }
}
