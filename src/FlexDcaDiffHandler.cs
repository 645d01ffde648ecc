/*
 * Substitutes variables in the interaction and passes it to the FlexDCA model's differential-mode
 * command handler only if it starts with a colon; other input is ignored.
 */
using System;
using Keysight.DigitalTestApps.Framework.TestSteps;
using Keysight.DigitalTestApps.Support.Dca;

namespace Keysight.N5467X.FwAdapter3
{
	[Serializable]
	public class FlexDcaDiffHandler
	{
		public void Execute(string interaction, Evaluator evaluator)
		{
			interaction = evaluator.SubstituteVars(interaction);
			if (string.IsNullOrEmpty(interaction) || !interaction.StartsWith(":"))
			{
				return;
			}
			FlexDcaModel.I.InfiniiSim.HandleFlexDcaDiffModeCommand(interaction);
		}
	}
}
