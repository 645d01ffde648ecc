/*
 * Loads a file into an instrument by building a SCPI command of the form prefix plus quoted path
 * and sending it through the command step base class. When the primary instrument nickname matches
 * the checked value, the file is sent as an IEEE block instead. A local address uses the file in
 * place or a copy in a folder beside the assembly. A remote address either takes DebugPath as the
 * directory or first transfers the file to the instrument under a new name. A performed step is a
 * non-debug run; the adapter overload is a debug run, which skips the folder lookup.
 */
using System;
using System.Threading;
using System.Xml.XPath;
using System.IO;
using System.Reflection;
using System.Security.Permissions;
using Keysight.DigitalTestApps.Framework.AppUtils;
using Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework;
using Keysight.N5467X.FrameworkApi;
using static Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework.FW;
using Keysight.N5467X.Basics;
using Keysight.N5467X.GeneratedAppCore;
using Keysight.N5467X.FwAdapter3.Classes;

namespace Keysight.N5467X.FwAdapter3.Steps
{
    using static Keysight.N5467X.FrameworkApi.Framework.Api;
    [Obfuscation(Exclude = true)]
    public class UdaLoadFileStep : UdaCommandStep, IUdaLoadFileStep
    {
        private string mScpiPrefix;
        private string mSourceFullPath;
        private string mTransferSuffix;

        public UdaLoadFileStep()
        {
        }

        public UdaLoadFileStep(IXPathNavigable xmlImplementation)
        {
            if( xmlImplementation == null)
            {
                throw new ArgumentException( "While restoring a UdaLoadFileStep, encountered a null xmlImplementation.");
            }
            N5467X.GeneratedAppCore.Utils.SetPropertiesFromXmlImplementation( this, xmlImplementation);
        }

        public string FileType
        {
            get; set;
        }

        public string DebugPath
        {
            get; set;
        }

        /// <summary>
        /// Stores the raw text and substitutes variables on each read, so the same step yields a
        /// different prefix if variables change between runs; the source path and suffix below work
        /// the same way.
        /// </summary>
        public string ScpiPrefix
        {
            get
            {
                return Singletons.Evaluator.SubstituteVars( this.mScpiPrefix);
            }
            set
            {
                this.mScpiPrefix = value;
            }
        }

        public string SourceFullPath
        {
            get
            {
                return Singletons.Evaluator.SubstituteVars( this.mSourceFullPath);
            }
            set
            {
                this.mSourceFullPath = value;
            }
        }

        public string TransferSuffix
        {
            get
            {
                return Singletons.Evaluator.SubstituteVars( this.mTransferSuffix);
            }
            set
            {
                this.mTransferSuffix = value;
            }
        }

        public override bool ImplementPerformStep()
        {
            // Runs on the framework's scope connection with debugRun false, which makes the step
            // prefer a copy of the file beside the assembly; it returns true, and failures surface
            // as exceptions.
            Execute( FW.IO.Scope, false);
            return true;
        }

        public override void Execute(IFwSiclAdapter io)
        {
            // Runs with debugRun true, so the file is used from its source directory; the as cast
            // yields null if FwObject is not a Sicl.
            Execute( io.FwObject as Sicl, true);
        }

        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted=true)]
        private void Execute(Sicl io, bool debugRun)
        {
            // On this branch the file goes as an IEEE block after the prefix, and no path command
            // is built or sent.
            if( Singletons.HardwareProfile.PrimaryInstrumentNickname == "InfiniiVision")
            {
                io.SendIeeeBlock( this.ScpiPrefix, this.SourceFullPath, base.Timeout);
                return;
            }

            // Source path
            string fileName = Path.GetFileName( this.SourceFullPath);
            string sourceDirectory = Path.GetDirectoryName( this.SourceFullPath);//path before transfer to oscilloscope

            SiclAdapter siclAdapter = ClassConverters.ToUdaType( io);

            // Destination path
            string destinationDirectory;

            // When using a local connection, do not transfer. Instead replace the source path
            if( Singletons.HardwareProfile.IsSiclAddressLocal( io.DeviceAddress))
            {
                if( debugRun)
                {
                    destinationDirectory = sourceDirectory;
                }
                else
                {
                    // Looks in a folder beside the executing assembly named after FileType in
                    // lower case plus "s": for FileType "Setup" and file "a.set" that is <assembly
                    // folder>\setups\a.set. That folder is used only if the file exists there;
                    // otherwise the source directory is kept. FileType must be non-null on this
                    // path.
                    string executionDirectory = Assembly.GetExecutingAssembly().Location;
                    executionDirectory = Path.Combine( Path.GetDirectoryName( executionDirectory), FileType.ToLower() + "s");
                    string defaultFilePath = Path.Combine( executionDirectory, fileName);
                    if( File.Exists( defaultFilePath))
                    {
                        destinationDirectory = executionDirectory;
                    }
                    else
                    {
                        destinationDirectory = sourceDirectory;
                    }
                }
            }
            else
            {
                string fileTransferScpiCommand =
                    HostPlatformModel.CurrentProfile.MakeFileTransferScpiCommand_RequiresFsl14( siclAdapter);

                // An empty transfer command means no transfer happens, and DebugPath is taken as
                // the directory the file already sits in on the instrument.
                if( string.IsNullOrEmpty( fileTransferScpiCommand))
                {
                    destinationDirectory = this.DebugPath;
                }
                else
                {
                    string localDirectory;

                    if( debugRun)
                    {
                        localDirectory = sourceDirectory;
                    }
                    else
                    {
                        // Same folder lookup as the local case, but here it chooses the host
                        // directory the file is read from before transfer.
                        string executionDirectory = Assembly.GetExecutingAssembly().Location;
                        executionDirectory = Path.Combine( Path.GetDirectoryName( executionDirectory), FileType.ToLower() + "s");
                        string defaultFilePath = Path.Combine( executionDirectory, fileName);
                        if( File.Exists( defaultFilePath))
                        {
                            localDirectory = executionDirectory;
                        }
                        else
                        {
                            localDirectory = sourceDirectory;
                        }
                    }
                    string fullPath = Path.Combine( localDirectory, fileName);
                    string pathOnScope =
                        HostPlatformModel.CurrentProfile.MakeFileTransferDestinationPath_RequiresFsl14( siclAdapter);

                    // Special case for .cal transfer:
                    // When a .cal file already exists with the same name the transfer command fails and returns 310
                    // To work around this, rename the .cal file
                    fileName = "transferred" + this.TransferSuffix + Path.GetExtension( fileName);
                    // The renamed file name also carries into the final command path. For example,
                    // source "C:\cal\a.cal" with TransferSuffix "2" is copied as
                    // "transferred2.cal" under the instrument path, and the load command names
                    // that file.
                    string pathInTransfer = Path.Combine( pathOnScope, fileName);
                    // Timeout is cast to int milliseconds for the transfer; afterwards the
                    // destination directory is the instrument path, so the load command points at
                    // the copied file.
                    new FileTransferer().Execute( io, fileTransferScpiCommand, fullPath, pathInTransfer, (int)base.Timeout);
                    destinationDirectory = pathOnScope;
                }
            }

            // Every branch that reaches here combines fileName with the chosen directory; only the
            // transfer branch has replaced fileName with the renamed one.
            string path = Path.Combine( destinationDirectory, fileName);
            this.Command = this.mGenerateScpiCommand( this.ScpiPrefix, path);
            // Command must be assigned before this call, as the base step is given only the
            // adapter.
            base.Execute( siclAdapter);
        }

        // Generate scpi commands in a form like
        // :_disk:smem:save:data:wavef channel1,"c:/wfms/wav100.wfm"
        // :_disk:smem:load:data:display channel1, "c:\work\82357a_lan_iopver_2.35_help.txt"
        // :_disk:load:lim "c:/users/test/bins/ny_lim_bin.lim"
        private string mGenerateScpiCommand( string scpiPrefix, string fullPath)
        {
            // With prefix ":disk:load:lim" and path "c:\bins\a.lim" the result is ":disk:load:lim
            // 'c:\bins\a.lim'"; the path is wrapped in single quotes and not escaped.
            return scpiPrefix + " '" + fullPath + "'";
        }

        private class FileTransferer
        {
            internal void Execute( Sicl io, string scpi, string sourceFullPath, string destinationFullPath,
                int timeoutInMilliSeconds)
            {
                // Copies the host file to the instrument path within the given timeout, then
                // blocks the calling thread for one second before the load command is built.
                io.TransferBinaryFile( Sicl.FileTransferDirection.HostToSicl, scpi, sourceFullPath, destinationFullPath, timeoutInMilliSeconds);
                Thread.Sleep( 1000);
            }
        }
    }
}
