/*
 * Reads and writes the ID property of a framework MessageEventArgs through reflection, looked up
 * once in the constructor and only when the wrapped object is not null. Without that property, or
 * with a null object, GetId returns an empty string and SetId does nothing. A null value, read or
 * written, becomes an empty string.
 */
using System;
using Keysight.DigitalTestApps.Framework.Remote;
using System.Reflection;

namespace Keysight.N5467X.FwAdapter3.Classes
{
    public class MessageEventArgsPropertyManager
    {

        private readonly MessageEventArgs mFwObject;
        private readonly PropertyInfo mIdPropertyInfo;
        public MessageEventArgsPropertyManager(MessageEventArgs fwObject)
        {

            this.mFwObject = fwObject;
            if (this.mFwObject != null)
            {
                Type t = typeof(MessageEventArgs);
                this.mIdPropertyInfo = t.GetProperty("ID");
            }

        }


        public string GetId()
        {
            if (this.mIdPropertyInfo == null)
                return string.Empty;

            object returnValue = this.mIdPropertyInfo.GetValue(this.mFwObject, null);
            if (returnValue == null)
                returnValue = string.Empty;

            return returnValue.ToString();

        }

        public void SetId(string id)
        {
            if (id == null)
                id = string.Empty;

            if (this.mIdPropertyInfo != null)
                this.mIdPropertyInfo.SetValue(this.mFwObject, id, null);

        }
    }
}
