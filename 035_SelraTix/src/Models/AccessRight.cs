/*
 * Holds one named access right as a bindable pair of Allow and Deny flags, plus flags that mark
 * either choice as disabled. Every settable property goes through SetProperty from the base class,
 * so bound views are told of each change. The class itself does not keep Allow and Deny exclusive,
 * so both can be true at once.
 */
using SelraTix.Presentation;

using System;

namespace SelraTix.Models
{
    internal class AccessRight : NotifyDataErrorInfoSupport
    {
        private bool allow;
        private bool deny;
        private bool isAllowDisabled;
        private bool isDenyDisabled;

        /// <summary>
        /// The name is fixed here for the object's lifetime. Allow and Deny keep their default of
        /// false, and both disabled flags are set to false, so every flag starts cleared.
        /// </summary>
        public AccessRight(String name)
        {
            Name = name;
            IsAllowDisabled = false;
            IsDenyDisabled = false;
        }

        public String Name { get; }

        public Boolean Allow
        {
            get
            {
                return this.allow;
            }
            set
            {
                SetProperty(ref this.allow, value, nameof(this.Allow));
            }
        }

        public Boolean Deny
        {
            get
            {
                return this.deny;
            }
            set
            {
                SetProperty(ref this.deny, value, nameof(this.Deny));
            }
        }

        public Boolean IsAllowDisabled
        {
            get
            {
                return this.isAllowDisabled;
            }
            set
            {
                SetProperty(ref this.isAllowDisabled, value, nameof(this.IsAllowDisabled));
            }
        }

        public Boolean IsDenyDisabled
        {
            get
            {
                return this.isDenyDisabled;
            }
            set
            {
                SetProperty(ref this.isDenyDisabled, value, nameof(this.IsDenyDisabled));
            }
        }
	}
}
