/*
 * Supplies IFwConstants values: Mega is fixed at 1e6, and the other two are read from static
 * members of UdaConsoleApplicationStep and UdaListSelectionStep each time they are requested.
 */
using System;
using Keysight.N5467X.FrameworkApi;

namespace Keysight.N5467X.FwAdapter3
{
    /// <summary>
    /// The class holds no fields, so a serialized instance carries no state.
    /// </summary>
    [Serializable]
    public class ConstantAdapters : IFwConstants
    {

        public double Mega
        {
            get
            {
                return 1e6;
            }
        }


        public int UdaConsoleApplicationStepTimeoutGranularity
        {
            get
            {
                return Steps.UdaConsoleApplicationStep.TimeoutGranularity;
            }
        }

        public String UdaListSelectionStepItemSeparator
        {
            get
            {
                return Steps.UdaListSelectionStep.ItemSeparator;
            }
        }
    }
}
