/*
 * Reads and writes the ID property of a TellArgs object through reflection, looking the property
 * up once in the constructor. With a null object no lookup happens, so GetId returns an empty
 * string and SetId does nothing.
 */
using System.Reflection;
using Keysight.DigitalTestApps.Framework.Basics;

namespace Keysight.N5467X.FwAdapter3.Classes
{
	public class TellArgsPropertyManager
	{
		#region Fields

		private readonly TellArgs mFwObject;

		private readonly PropertyInfo mIdPropertyInfo;

		#endregion

		#region Constructor

		public TellArgsPropertyManager(TellArgs fwObject)
		{
			mFwObject = fwObject;
			if (mFwObject != null)
			{
				var type = typeof(TellArgs);
				mIdPropertyInfo = type.GetProperty("ID");
			}
		}

		#endregion

		#region Accessors

		public string GetId()
		{
			if (mIdPropertyInfo == null)
			{
				return string.Empty;
			}
			var result = mIdPropertyInfo.GetValue(mFwObject, null);
			if (result == null)
			{
				result = string.Empty;
			}

			return result.ToString();
		}

		public void SetId(string id)
		{
			// A null id is stored as an empty string, so the property never gets null from here.
			if (id == null)
			{
				id = string.Empty;
			}
			if (mIdPropertyInfo != null)
			{
				mIdPropertyInfo.SetValue(mFwObject, id, null);
			}
		}
		#endregion
	}
}
