/*
 * Exposes a framework SiclDevice through IFwSiclDeviceAdapter. Its string and bool properties read
 * and write straight through to the wrapped device, with no checks or copies in between.
 * ConnectionMethod is the one exception: it is translated between the API's ConnectionType and the
 * framework enum by EnumConverters on each access. Nothing is cached, so a value read here is
 * always the device's current value.
 */
using System;
using Keysight.N5467X.FrameworkApi;
using Keysight.N5467X.FrameworkApi.Framework;
using Keysight.DigitalTestApps.Framework.AppUtils;
using EnumConverters = Keysight.N5467X.FwAdapter3.EnumConverters;

namespace Keysight.N5467X.FwAdapter3.Classes
{
    public class SiclDeviceAdapter : IFwSiclDeviceAdapter
    {

        /// <summary>
        /// Each property accesses this field directly, so a null fwObject only fails when a
        /// property is first used.
        /// </summary>
        private readonly SiclDevice mFwObject;
        public SiclDeviceAdapter(SiclDevice fwObject)
        {

            this.mFwObject = fwObject;

        }


        public string Address
        {
            get
            {
                return this.mFwObject.Address;
            }
            set
            {
                this.mFwObject.Address = value;
            }
        }

        public string DeviceName
        {
            get
            {
                return this.mFwObject.DeviceName;
            }
            set
            {
                this.mFwObject.DeviceName = value;
            }
        }

        public String FormattedAddress
        {
            get
            {
                return this.mFwObject.FormattedAddress;
            }
            set
            {
                this.mFwObject.FormattedAddress = value;
            }
        }

        public string FullErrorQuery
        {
            get
            {
                return this.mFwObject.FullErrorQuery;
            }
            set
            {
                this.mFwObject.FullErrorQuery = value;
            }
        }

        public bool DetermineErrorNumerically
        {
            get
            {
                return this.mFwObject.DetermineErrorNumerically;
            }
            set
            {
                this.mFwObject.DetermineErrorNumerically = value;
            }
        }

        public string NoErrString
        {
            get
            {
                return this.mFwObject.NoErrString;
            }
            set
            {
                this.mFwObject.NoErrString = value;
            }
        }

        public ConnectionType ConnectionMethod
        {
            get
            {
                // Converted on every read, and the setter converts back, so both sides stay in
                // step without any stored copy.
                return EnumConverters.ToUdaType(this.mFwObject.ConnectionMethod);
            }
            set
            {
                this.mFwObject.ConnectionMethod = EnumConverters.ToFwType(value);
            }
        }

    }
}
