/*
 * Rewrites channel and diff names inside a colon-prefixed FlexDCA command string by running a
 * small character state machine over it. Execute substitutes variables first. The scanner then
 * splits the command into colon-separated command words and space- or comma-separated parameters,
 * and hands each finished word to mFinishWord. That method passes channel and diff names through a
 * caller-supplied substitutor. Quoted parameters are copied unchanged, and commands starting with
 * :DIFF that contain :DMOD are returned as they are.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Keysight.DigitalTestApps.Framework.TestSteps;

namespace Keysight.N5467X.FwAdapter3
{
	[Serializable]
	public class FlexDcaSignalNameSubstituter
	{
		#region State Machine

		private enum State
		{
			ReadingCommandWord,
			LookingForParameterStart,
			ReadingLiteralParameter,
			ReadingQuotedParameter
		}

		#endregion

		#region Public Interface

		public string Execute(string interaction, Evaluator evaluator)
		{
			// With this identity substitutor, channel names are still reshaped by mFinishWord, but
			// diff names come back unchanged.
			return Execute(interaction, name => name, evaluator);
		}

		public string Execute(string interaction, Func<string, string> substitutor, Evaluator evaluator)
		{
			interaction = evaluator.SubstituteVars(interaction);
			if (string.IsNullOrEmpty(interaction) || !interaction.StartsWith(":"))
			{
				return interaction;
			}

			return mCheckReplaceChannelAndDiffReferences(interaction, substitutor);
		}

		#endregion

		#region Implementation

		public string mCheckReplaceChannelAndDiffReferences(string interaction, Func<string, string> substitutor)
		{
			if (mIsCommandExempt(interaction))
			{
				return interaction;
			}

			var resultCommand = ":";
			var workingWord = string.Empty;
			// Records which quote opened a parameter, so the other quote kind inside it does not
			// end it.
			var quoteChar = '\"';

			var state = State.ReadingCommandWord;

			// The leading colon that Execute checked is already in resultCommand, so scanning
			// starts at index 1.
			for (var i = 1; i < interaction.Length; i++)
			{
				char c = interaction[i];
				switch (state)
				{
					case State.ReadingCommandWord:
						if (c == ':')
						{
							mFinishWord(substitutor, ref workingWord, ref resultCommand);
							resultCommand += c;
						}
						else if (c == '?' || c == ' ')
						{
							// A question mark or space ends the command header, and everything
							// after it is read as parameters.
							mFinishWord(substitutor, ref workingWord, ref resultCommand);
							state = State.LookingForParameterStart;
							resultCommand += c;
						}
						else
						{
							workingWord += c;
						}
						break;

					case State.LookingForParameterStart:
						if (c == '\'' || c == '\"')
						{
							resultCommand += c;
							quoteChar = c;
							state = State.ReadingQuotedParameter;
						}
						else if (c == ' ' || c == ',')
						{
							resultCommand += c;
						}
						else
						{
							workingWord += c;
							state = State.ReadingLiteralParameter;
						}
						break;

					case State.ReadingLiteralParameter:
						if (c == ' ' || c == ',')
						{
							mFinishWord(substitutor, ref workingWord, ref resultCommand);
							resultCommand += c;
							state = State.LookingForParameterStart;
						}
						else
						{
							workingWord += c;
						}
						break;

					case State.ReadingQuotedParameter:
						// Only the matching quote closes the parameter, and quoted text never
						// reaches the substitutor.
						if (c == quoteChar)
						{
							state = State.LookingForParameterStart;
						}
						resultCommand += c;
						break;

					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			// Flushes a word that runs to the end of the string. In the other two states
			// workingWord is already empty.
			if (state == State.ReadingCommandWord || state == State.ReadingLiteralParameter)
			{
				mFinishWord(substitutor, ref workingWord, ref resultCommand);
			}

			return resultCommand;
		}

		//this function is for a list of FlexDCA commands for which the colon delimed flex commands have embedded
		//channel or diff references in their names is a requirement and we cannot translate
		private bool mIsCommandExempt(string interaction)
		{
			var interactionUpper = interaction.ToUpper();
			// The check is case-insensitive, so ":diff1:dmod" is exempt as well.
			return interactionUpper.StartsWith(":DIFF") && interactionUpper.Contains(":DMOD");
		}

		private void mFinishWord(Func<string, string> substitutor, ref string currentWord, ref string result)
		{
			// The regex test trims and lowercases a copy, but the word keeps its own case. Traced:
			// CHANNEL1 gains A to become CHANNEL1A, then the case-insensitive removal of nel gives
			// CHAN1A, which is what the substitutor receives.
			if (mIsChannelName(currentWord))
			{
				// convert "chan1" to "channel1A"
				if (char.IsNumber(currentWord[currentWord.Length - 1]))
				{
					currentWord = currentWord + "A";
				}

				// convert "channel1A" to "1A"
				var index = currentWord.IndexOf("nel", StringComparison.OrdinalIgnoreCase);
				if (index >= 0)
				{
					currentWord = currentWord.Remove(index, "nel".Length);
				}
				// substitute the shortened name
				currentWord = substitutor(currentWord);

			}
			else if (mIsDiffName(currentWord))
			{
				currentWord = substitutor(currentWord);
			}

			result += currentWord;
			currentWord = string.Empty;
		}

		private bool mIsChannelName(string name)
		{
			// Allows one or more digits from 1 to 8 and an optional letter a to d, so chan12 and
			// channel3b both match.
			var channelRegex = new Regex(@"\Achan(nel)?[1-8]+[a-d]?\Z");
			name = name.Trim().ToLower();
			return channelRegex.Match(name).Success;
		}

		private bool mIsDiffName(string name)
		{
			var diffRegex = new Regex(@"\Adiff[1-8]+[a-d]?\Z");
			name = name.Trim().ToLower();
			return diffRegex.Match(name).Success;
		}

		#endregion
	}
}
