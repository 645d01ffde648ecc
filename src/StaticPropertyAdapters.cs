using Keysight.N5467X.FrameworkApi;
using System;
using System.Windows.Forms;

namespace Keysight.N5467X.FwAdapter3
{
    /// <summary>
    /// A few static properties made available to users.
    /// </summary>
    [Serializable]
    public class StaticPropertyAdapters : IFwStaticProperties
    {
        /// <summary>
        /// Always returns null, so callers that pass this as a dialog parent get no owner form.
        /// </summary>
        public Form ParentDialog
        {
            get
            {
                return null;
            }
        }
    }
}
