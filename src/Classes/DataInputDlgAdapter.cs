/*
 * Exposes a framework DataInputDlg through the IFwDataInputDlgAdapter interface. Every property
 * get and set, ShowDialog and Dispose are forwarded straight to the wrapped dialog, and the
 * adapter keeps no state of its own.
 */
using System.Windows.Forms;
using Keysight.DigitalTestApps.Framework.AppUtils.Forms;
using Keysight.N5467X.FrameworkApi;

namespace Keysight.N5467X.FwAdapter3.Classes
{
	public class DataInputDlgAdapter : IFwDataInputDlgAdapter
	{
		/// <summary>
		/// Calling the adapter's Dispose disposes this dialog as well, so later calls through the
		/// adapter reach a disposed form.
		/// </summary>
		readonly DataInputDlg mFwObject;
		public DataInputDlgAdapter(DataInputDlg fwObject)
		{
			mFwObject = fwObject;
		}

		public bool TopMost
		{
			get { return mFwObject.TopMost; }
			set { mFwObject.TopMost = value; }
		}

		public FormStartPosition StartPosition 
		{ 
			get { return(mFwObject.StartPosition); }
			set { mFwObject.StartPosition = value; }	  
		}

		/// <summary>
		/// The wrapped dialog is shown modally with form as its owner, and its DialogResult is
		/// returned unchanged.
		/// </summary>
		public DialogResult ShowDialog(IWin32Window form) 
		{ 
			return(mFwObject.ShowDialog(form));
		}

		public void Dispose()
		{
			mFwObject.Dispose();
		}

		public string Caption 
		{
			get { return (mFwObject.Caption); }
			set { mFwObject.Caption = value; }
		}
		
		public string Data 
		{
			get { return (mFwObject.Data); }
			set { mFwObject.Data = value; }
		}
		
		public string Instructions 
		{
			get { return (mFwObject.Instructions); }
			set { mFwObject.Instructions = value; }
		}
	}
}
