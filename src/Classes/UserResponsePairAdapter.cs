/*
 * Gives a read-only view of a framework UserResponsePair, exposing the dialog result and the
 * returned data string without allowing either to be changed.
 */
using static Keysight.DigitalTestApps.Framework.AppUtils.UserMsg;
using Keysight.N5467X.FrameworkApi;
using System.Windows.Forms;

namespace Keysight.N5467X.FwAdapter3.Classes
{
	public class UserResponsePairAdapter : IFwUserResponsePairAdapter
	{
		private readonly UserResponsePair mFwObject;

		public UserResponsePairAdapter(UserResponsePair fwObject)
		{
			mFwObject = fwObject;
		}

		public DialogResult DialogResult
		{
			get { return mFwObject.DialogResult; }
		}

		public string Data
		{
			get { return mFwObject.Data; }
		}
	}
}
