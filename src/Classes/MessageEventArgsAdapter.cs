/*
 * Exposes a framework MessageEventArgs through IFwMessageEventArgsAdapter. Message-box settings
 * pass straight through to the wrapped args: text, caption, buttons, icon, default button, wrap,
 * the data requirement and the suppression response. The ID is the exception: it goes through a
 * MessageEventArgsPropertyManager that the constructor builds over the same args object.
 */
using System.Windows.Forms;
using Keysight.N5467X.FrameworkApi;
using Keysight.DigitalTestApps.Framework.Remote;

namespace Keysight.N5467X.FwAdapter3.Classes
{
	public class MessageEventArgsAdapter : IFwMessageEventArgsAdapter
	{
		readonly MessageEventArgs mFwObject;
		/// <summary>
		/// It is built once per adapter around the same args object, so ID reads and writes act on
		/// the object that every other property touches.
		/// </summary>
		readonly MessageEventArgsPropertyManager mPropertyManager;

		public MessageEventArgsAdapter(MessageEventArgs fwObject)
		{
			mFwObject = fwObject;
			mPropertyManager = new MessageEventArgsPropertyManager(mFwObject);
		}

		public string Message
		{
			get { return(mFwObject.Message); }
			set { mFwObject.Message = value; }
		}

		public string Caption
		{
			get { return(mFwObject.Caption); }
			set { mFwObject.Caption = value; }
		}

		public MessageBoxButtons Buttons
		{
			get { return (mFwObject.Buttons); }
			set { mFwObject.Buttons = value; }
		}

		public MessageBoxIcon Icon
		{
			get  { return (mFwObject.Icon); }
			set  { mFwObject.Icon = value; }
		}

		public MessageBoxDefaultButton DefaultButton
		{
			get { return (mFwObject.DefaultButton); }
			set { mFwObject.DefaultButton = value; }
		}

		public bool Wrap
		{
			get { return (mFwObject.Wrap); }
			set { mFwObject.Wrap = value; }
		}

		public bool DataRequired
		{
			get { return (mFwObject.DataRequired); }
			set { mFwObject.DataRequired = value; }
		}

		public DialogResult SuppressionResponse
		{
			get  { return (mFwObject.SuppressionResponse); }
			set { mFwObject.SuppressionResponse = value; }
		}

		/// <summary>
		/// ID is not read from the args directly. GetId and SetId on the property manager handle
		/// it.
		/// </summary>
		public string ID  
		{
			get { return (mPropertyManager.GetId()); }
			set { mPropertyManager.SetId(value); }
		}
   	}
}
