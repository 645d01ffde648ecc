/*
 * Test step that turns a delimited text file into a reported table. Execute rebuilds the table
 * field from the file and returns a summary. ImplementPerformStep then reports that table unless
 * the file was empty. The first line supplies the header columns, and each later line supplies one
 * data row, split on ColumnDivider.
 */
using System;
using System.Reflection;
using System.Security.Permissions;
using System.Xml.XPath;

using Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework;
using Keysight.DigitalTestApps.Framework.Basics;
using Keysight.DigitalTestApps.Framework.TestSteps.Objects;
using Keysight.DigitalTestApps.Framework.TestSteps.Steps;
using Keysight.N5467X.Basics;
using Keysight.N5467X.FrameworkApi;
using Keysight.N5467X.GeneratedAppCore;

namespace Keysight.N5467X.FwAdapter3.Steps
{
    [Obfuscation(Exclude = true)]
    public class UdaHtmlTableStep : TestStep, IUdaHtmlTableStep
    {
        #region Members

        /// <summary>
        /// Result returned by Execute when the file has no lines; ImplementPerformStep checks for
        /// it to skip reporting.
        /// </summary>
        private const string EmptyFile = "Empty file";
        private string mSourceFullPath; // file location of data "as is"
        private DigitalTestApps.Framework.Remote.TableData mTable;

        #endregion

        #region Construction, set and restore

        public UdaHtmlTableStep()
        {
        }

        public UdaHtmlTableStep(IXPathNavigable xmlImplementation)
        {
            if (xmlImplementation == null)
            {
                throw new ArgumentException("While restoring a UdaHtmlTableStep, encountered a null xmlImplementation.");
            }

            Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);
        }
        #endregion

        #region Accessors
        /// <summary>
        /// Variables in the stored path are substituted on every read, so the path follows the
        /// current variable values.
        /// </summary>
        public string SourceFullPath
        {
            get
            {
                return FrameworkApi.Framework.Api.Singletons.Evaluator.SubstituteVars(mSourceFullPath);
            }

            set
            {
                mSourceFullPath = value;
            }
        }

        public string ColumnDivider { get; set; }
        #endregion

        #region TestStep functions

        public override bool ImplementPerformStep()
        {
            string res = Execute();

            if (res != EmptyFile)
            {
                // Display the test results.
                FW.Run.ReportTable(new ReportTableOptions { Caption = "Table Data", Table = mTable });
            }

            return true;
        }

        public string Execute()
        {
            // A new table is created on each call, so rows from an earlier run never carry over.
            mTable = new DigitalTestApps.Framework.Remote.TableData();
            var list = BasicFileUtils.ReadFileIntoList(SourceFullPath);

            if (list.Count == 0)
            {
                return EmptyFile;
            }

            bool headerRow = true;

            foreach (var row in list)
            {
                // StringSplitOptions.None keeps empty fields: 'a||b' split on '|' gives 'a', ''
                // and 'b'. Nothing checks that a row has as many cells as the header.
                var split = row.Split(new[] { ColumnDivider }, StringSplitOptions.None);

                if (headerRow)
                {
                    foreach (var colName in split)
                    {
                        mTable.HeaderRow.AddColumn(new DigitalTestApps.Framework.Remote.TableData.Column(colName));
                    }
                }
                else
                {
                    var theRow = new DigitalTestApps.Framework.Remote.TableData.Row();

                    foreach (var cellText in split)
                    {
                        theRow.AddColumn(new DigitalTestApps.Framework.Remote.TableData.Column(cellText));
                    }

                    mTable.AddRow(theRow);
                }

                headerRow = false;
            }

            // Example: a 3-column header plus one data line gives '3 columns, 1 data row'.
            string s = mTable.HeaderRow.Columns.Length == 1 ? string.Empty : "s";
            string retVal = mTable.HeaderRow.Columns.Length + " column" + s + ", ";
            s = mTable.Rows.Length == 1 ? string.Empty : "s";
            retVal += mTable.Rows.Length + " data row" + s;

            if (mTable.Rows.Length == 0)
            {
                retVal += "; table will not be displayed";
            }

            return retVal;
        }
        #endregion
    }
}
