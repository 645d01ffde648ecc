/*
 * Reads and writes the ID, BrowseEnabled and BrowseFileType properties of a framework
 * AskForDataArgs object through reflection instead of direct member access. The constructor looks
 * up each PropertyInfo once, and only when the wrapped object is not null. Each getter returns a
 * default (empty string or false) when its property was not found or holds null. Each setter does
 * nothing when the property was not found, and a null string is written as an empty string.
 */
using System;
using System.Reflection;

namespace Keysight.N5467X.FwAdapter3.Classes
{
    public class AskForDataArgsPropertyManager
    {

        private readonly Keysight.DigitalTestApps.Framework.AppUtils.AskForDataArgs mFwObject;
        private readonly PropertyInfo mPropertyInfoId;
        private readonly PropertyInfo mPropertyInfoBrowseEnabled;
        private readonly PropertyInfo mPropertyInfoBrowseFileType;

        public AskForDataArgsPropertyManager(Keysight.DigitalTestApps.Framework.AppUtils.AskForDataArgs fwObject)
        {

            this.mFwObject = fwObject;
            // With a null fwObject every PropertyInfo stays null, so no reflection call is ever
            // made against a null target.
            if (this.mFwObject != null)
            {
                Type t = typeof(Keysight.DigitalTestApps.Framework.AppUtils.AskForDataArgs);
                // GetProperty returns null when no public property of that name exists, which is
                // the case every getter and setter tests for.
                this.mPropertyInfoId = t.GetProperty("ID");
                this.mPropertyInfoBrowseEnabled = t.GetProperty("BrowseEnabled");
                this.mPropertyInfoBrowseFileType = t.GetProperty("BrowseFileType");
            }

        }


        public string GetId()
        {
            if (this.mPropertyInfoId == null)
                return string.Empty;

            object returnValue = this.mPropertyInfoId.GetValue(this.mFwObject, null);
            if (returnValue == null)
                returnValue = string.Empty;

            return returnValue.ToString();

        }

        public void SetId(string value)
        {
            if (value == null)
                value = string.Empty;

            if (this.mPropertyInfoId != null)
                this.mPropertyInfoId.SetValue(this.mFwObject, value, null);

        }

        public bool GetBrowseEnabled()
        {
            if (this.mPropertyInfoBrowseEnabled == null)
                return false;

            object returnValue = this.mPropertyInfoBrowseEnabled.GetValue(this.mFwObject, null);
            if (returnValue == null)
                returnValue = false;

            // The value makes a round trip through text: a boxed true becomes "True", which
            // bool.Parse reads back, but text other than True or False makes Parse throw
            // FormatException.
            return bool.Parse(returnValue.ToString());

        }

        public void SetBrowseEnabled(bool value)
        {

            if (this.mPropertyInfoBrowseEnabled != null)
                this.mPropertyInfoBrowseEnabled.SetValue(this.mFwObject, value, null);

        }

        public string GetBrowseFileType()
        {
            if (this.mPropertyInfoBrowseFileType == null)
                return string.Empty;

            object returnValue = this.mPropertyInfoBrowseFileType.GetValue(this.mFwObject, null);
            if (returnValue == null)
                returnValue = string.Empty;

            return returnValue.ToString();

        }

        public void SetBrowseFileType(string value)
        {
            if (value == null)
                value = string.Empty;

            if (this.mPropertyInfoBrowseFileType != null)
                this.mPropertyInfoBrowseFileType.SetValue(this.mFwObject, value, null);

        }
    }
}
