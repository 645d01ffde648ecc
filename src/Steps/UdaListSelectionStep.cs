/*
 * Runs a test step that shows a list of items and records which ones the user picks. Items come
 * either from a file or from the newline-separated SourceItems text, with variables substituted
 * in. The chosen items are joined with newlines and written either to a result file or to a
 * variable or setting, as set by VariableType. The name of the pressed button is stored in the
 * ButtonResponseVariableName setting. A step run parents the dialog to the main application
 * window, while Execute runs it on the UI thread of a given debug form.
 */
using Keysight.N5467X.FrameworkApi;
using Keysight.N5467X.FwAdapter3.Forms;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Xml.XPath;
using Keysight.DigitalTestApps.Framework.AppUtils.Utilities;
using Keysight.DigitalTestApps.Framework.TestSteps.Steps;
using Keysight.N5467X.Basics;
using Keysight.N5467X.FrameworkApi.Framework;
using Keysight.N5467X.GeneratedAppCore;

namespace Keysight.N5467X.FwAdapter3.Steps
{
	[Obfuscation(Exclude = true)]
	public class UdaListSelectionStep : TestStep, IUdaListSelectionStep
	{
		public UdaListSelectionStep()
		{
		}

		public UdaListSelectionStep(IXPathNavigable xmlImplementation)
		{
			Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);
		}

		public string Instructions { get; set; }

		public bool GetItemsFromFile { get; set; }

		public string SourceItems { get; set; }

		public string SourceFullPath { get; set; }

		public bool AllowMultipleResults { get; set; }

		public bool StoreResultInFile { get; set; }

		public string ButtonResponseVariableName { get; set; }

		public string VariableName { get; set; }

		/// <summary>
		/// Enum.Parse throws on a name that is not a VariableType member, so restoring a step with
		/// an unknown type fails here.
		/// </summary>
		public string VariableType
		{
			get { return mVariableType.ToString(); }
			set { mVariableType = (Keysight.N5467X.GeneratedAppCore.VariableType)Enum.Parse(typeof(Keysight.N5467X.GeneratedAppCore.VariableType), value); }
		}

		public string ResultFullPath { get; set; }

		/// <summary>
		/// Used both to split SourceItems and to join results, so a result string can be split back
		/// into the same items.
		/// </summary>
		public const string ItemSeparator = "\n";

		private Keysight.N5467X.GeneratedAppCore.VariableType mVariableType;

		[EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
		public override bool ImplementPerformStep()
		{
			// The main window handle is read through GuiUtils.InGuiThread and then used as the
			// dialog parent, while mExecuteInUi itself runs on the calling thread.
			IWin32Window generatedAppWindow = null;
			GuiUtils.InGuiThread(delegate
			                     {
			                     	generatedAppWindow = GuiUtils.MainWin32Window;
			                     });
			mExecute(null, generatedAppWindow);
			return true;
		}

		public string Execute(Form debugRunDialog)
		{
			return mExecute(debugRunDialog, null);
		}

		private string mExecute(Form debugRunDialog, IWin32Window generatedAppWindow)
		{
			// With a debug form, the dialog runs through Invoke on that form's thread with the
			// form as parent, and the boxed string result is turned back with ToString. Otherwise
			// it runs directly under the given window.
			return debugRunDialog != null ? debugRunDialog.Invoke(new Func<Form, string>(mExecuteInUi), debugRunDialog).ToString() : mExecuteInUi(generatedAppWindow);
		}

		private string mExecuteInUi(IWin32Window parent)
		{
			string result = string.Empty;
			DialogResult dialogResult = mExecute(parent, ref result);
			// This runs for every response, so Cancel and other non-OK buttons are also recorded,
			// and result stays empty for them.
			Api.Singletons.Settings.SetSetting(ButtonResponseVariableName, dialogResult.ToString());
			return result;
		}

		private DialogResult mExecute(IWin32Window parent, ref string result)
		{
			// Items are built before the dialog is created, so a missing source file throws before
			// anything is shown.
			List<string> itemNames = mMakeItems();
			string instructions = Api.Singletons.Evaluator.SubstituteVars(Instructions);
			UdaListSelectionDialog dialog = new UdaListSelectionDialog
			{
				Text = "Selection Required",
				Instructions = instructions,
				MultiSelect = AllowMultipleResults
			};
			dialog.SetItemNames(itemNames);
			dialog.StartPosition = FormStartPosition.CenterParent;
			DialogResult response = dialog.ShowDialog(parent);
			// Only OK stores a selection. In single-select mode exactly one item, the value of
			// SelectedItem, is added to the list.
			if (response == DialogResult.OK)
			{
				List<string> selectedItems = new List<string>();
				if (AllowMultipleResults)
				{
					selectedItems.AddRange(dialog.SelectedItems);
				}
				else
				{
					selectedItems.Add(dialog.SelectedItem);
				}
				if (StoreResultInFile)
				{
					mStoreResultInFile(selectedItems);
				}
				else
				{
					mStoreResultInVariable(selectedItems);
				}
				Api.Singletons.Settings.SetSetting(ButtonResponseVariableName, response.ToString());
				// For a pick of "a" and "b" the returned string is "a\nb\n", with a trailing
				// separator.
				result = mAggregateItemsIntoString(selectedItems);
			}
			return response;
		}

		private List<string> mMakeItems()
		{
			List<string> itemNames;
			if (GetItemsFromFile)
			{
				string sourceFullPath = Api.Singletons.Evaluator.SubstituteVars(SourceFullPath);
				// The check runs after substitution, so a path that evaluates to empty is also
				// rejected.
				if (string.IsNullOrEmpty(sourceFullPath))
				{
					throw new ArgumentException("Cannot prompt selection list. Reason: source full path not specified.");
				}
				if (!File.Exists(sourceFullPath))
				{
					throw new ArgumentException("Cannot prompt selection list. Reason: source full path does not exist: " + sourceFullPath);
				}
				itemNames = FileUtils.ReadFileIntoList(sourceFullPath);
			}
			else
			{
				itemNames = new List<string>();
				// RemoveEmptyEntries drops blank lines, so "a\n\nb" gives two items. Substitution
				// then runs on each item separately.
				List<string> sourceItemNames = new List<string>(SourceItems.Split(new[]
				{
					ItemSeparator
				}, StringSplitOptions.RemoveEmptyEntries));
				foreach (string sourceItemName in sourceItemNames)
				{
					string itemName = Api.Singletons.Evaluator.SubstituteVars(sourceItemName);
					itemNames.Add(itemName);
				}
			}
			return itemNames;
		}

		private void mStoreResultInVariable(IEnumerable<string> items)
		{
			string finalResult = mAggregateItemsIntoString(items);
			// Types other than String, Setting and PersistentSetting store nothing.
			if (mVariableType == Keysight.N5467X.GeneratedAppCore.VariableType.String)
			{
				if (string.IsNullOrEmpty(finalResult))
				{
					// An empty selection is stored as the "(no value)" marker rather than an empty
					// string, for String variables only.
					finalResult = "(no value)";
				}
				Api.Singletons.Config.SetVariable(VariableName, finalResult);
			}
			else if (mVariableType == Keysight.N5467X.GeneratedAppCore.VariableType.Setting || mVariableType == Keysight.N5467X.GeneratedAppCore.VariableType.PersistentSetting)
			{
				Api.Singletons.Settings.SetSetting(VariableName, finalResult);
			}
		}

		private static string mAggregateItemsIntoString(IEnumerable<string> items)
		{
			// Appends the separator after every item. An empty list gives an empty string, and
			// ["x"] gives "x\n".
			return items.Aggregate(string.Empty, (current, item) => current + item + ItemSeparator);
		}

		private void mStoreResultInFile(IEnumerable<string> items)
		{
			// This check runs on the raw path before substitution, so a path that only becomes
			// empty after substitution passes it.
			if (string.IsNullOrEmpty(ResultFullPath))
			{
				throw new ArgumentException("Cannot save user's list selection. Reason: result full path not specified.");
			}
			string resultFullPath = Api.Singletons.Evaluator.SubstituteVars(ResultFullPath);
			BasicFileUtils.WriteListToFile(items, resultFullPath);
		}
	}
}
