/*
 * Wraps a framework UserMsgDlg so callers can use it through IFwUserMsgDlgAdapter. Each property
 * and method forwards straight to the wrapped dialog, except Args, which is converted through
 * ClassConverters on every get and set. Dispose disposes the wrapped dialog, so the adapter owns
 * its lifetime.
 */
using Keysight.DigitalTestApps.Framework.AppUtils.Forms;
using Keysight.N5467X.FrameworkApi;
using System.Windows.Forms;

namespace Keysight.N5467X.FwAdapter3.Classes
{
	public class UserMsgDlgAdapter : IFwUserMsgDlgAdapter
	{
		/// <summary>
		/// The wrapped dialog is fixed at construction and receives every call made on this
		/// adapter.
		/// </summary>
		private readonly UserMsgDlg mFwObject;

		public UserMsgDlgAdapter(UserMsgDlg fwObject)
		{
			mFwObject = fwObject;
		}

		public Form Owner
		{
			get { return mFwObject.Owner; }
			set { mFwObject.Owner = value; }
		}

		public IFwMessageEventArgsAdapter Args
		{
			get { return ClassConverters.ToUdaType(mFwObject.Args); }
			set { mFwObject.Args = ClassConverters.ToFwType(value); }
		}

		public bool TopMost
		{
			get { return mFwObject.TopMost; }
			set { mFwObject.TopMost = value; }
		}

		public FormStartPosition StartPosition
		{
			get { return mFwObject.StartPosition; }
			set { mFwObject.StartPosition = value; }
		}

		public DialogResult ShowDialog(Form form)
		{
			return mFwObject.ShowDialog(form);
		}

		public void Dispose()
		{
			mFwObject.Dispose();
		}
	}
}
