using Keysight.N5467X.FwAdapter3.Steps;
using Xunit;

namespace Keysight.N5467X.FwAdapter3.Tests
{
    public class SmokeTests : HostTest
    {
        [Fact]
        public void CommandStepReachesInstrument()
        {
            Step<UdaCommandStep>("<Command>:TIMebase:SCALe 1E-9</Command><Instrument>Smoke</Instrument>").PerformStep();
            Assert.Contains(":TIMebase:SCALe 1E-9", Received("Smoke"));
        }
    }
}
