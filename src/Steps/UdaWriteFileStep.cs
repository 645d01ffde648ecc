/*
 * Implements a step that writes a value to a file. DoExecute resolves the output path through
 * variable substitution on each read, creates the directory, and writes either an array, one
 * element per line, or a scalar. WriteMode chooses between overwriting and appending. The second
 * constructor can restore both fields from XML.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml.XPath;
using Keysight.N5467X.FrameworkApi;
using Keysight.N5467X.FrameworkApi.Framework;
using Keysight.N5467X.GeneratedAppCore;

namespace Keysight.N5467X.FwAdapter3.Steps
{
	using static Keysight.N5467X.FrameworkApi.Framework.Api;
	[System.Reflection.Obfuscation(Exclude = true)]
	public class UdaWriteFileStep : UdaUseValueStep, IUdaWriteFileStep
	{
		#region Construction

		public UdaWriteFileStep()
		{
		}

		public UdaWriteFileStep(IXPathNavigable xmlImplementation)
		{
			if (xmlImplementation == null)
			{
				throw new ArgumentException("While restoring a UdaWriteFileStep, encountered a null xmlImplementation.");
			}
			Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);
		}

		#endregion

		#region Conventional Interface

		public string OutputFullPath
		{
			get
			{
				return Singletons.Evaluator.SubstituteVars(mOutputFullPath);
			}
			set { mOutputFullPath = value; }
		}

		public string WriteMode
		{
			get { return mWriteMode.ToString(); }
			// Enum.Parse is case-sensitive here and throws for a name that is not a WriteFileMode
			// member.
			set { mWriteMode = (WriteFileMode) Enum.Parse(typeof (WriteFileMode), value); }
		}

		public override string DoExecute(string debugRunMessage, string scalarToWrite, double[] doubleArrayToWrite, string[] stringArrayToWrite)
		{
			if (string.IsNullOrEmpty(OutputFullPath))
			{
				throw new ArgumentException("Path in WriteFileStep is null or empty");
			}

			string directoryName = Path.GetDirectoryName(OutputFullPath);
			// A bare file name yields an empty directory name, so a path without a folder is
			// rejected.
			if (string.IsNullOrEmpty(directoryName))
			{
				throw new ArgumentException("Path in WriteFileStep does not contain at least one directory");
			}
			Directory.CreateDirectory(directoryName);

			StreamWriter streamWriter = null;
			bool append;
			switch (mWriteMode)
			{
				case WriteFileMode.Write:
					append = false;
					break;
				// This mode appends and also writes a newline before a scalar, so each run's
				// scalar starts on a new line.
				case WriteFileMode.WriteWithLineDelimiter:
				case WriteFileMode.Append:
					append = true;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
			try
			{
				IEnumerable toWrite = null;

				streamWriter = new StreamWriter(OutputFullPath, append);

				// A double array wins over a string array. If both are null, the scalar is written
				// instead.
				if (doubleArrayToWrite != null)
				{
					toWrite = doubleArrayToWrite;
				}
				else if (stringArrayToWrite != null)
				{
					toWrite = stringArrayToWrite;
				}

				if (toWrite != null)
				{
					foreach (var value in toWrite)
					{
						streamWriter.WriteLine(value);
					}
				}
				else
				{
					if (mWriteMode == WriteFileMode.WriteWithLineDelimiter)
					{
						streamWriter.WriteLine();
					}
					// No newline follows the scalar, so repeated Append runs join their values on
					// one line.
					streamWriter.Write(scalarToWrite);
				}
			}
			finally
			{
				// The finally block closes the writer even when a write throws.
				if (streamWriter != null)
				{
					streamWriter.Close();
				}
			}
			return debugRunMessage;
		}
		#endregion

		#region Private Members

		private string mOutputFullPath;
		private WriteFileMode mWriteMode;

		#endregion
	}
}
