using System;
using System.Globalization;
using EvrarioObjects;

namespace Evrario
{
	public static class CrossPromotionLocationExtension
	{
		/// <summary>
		/// The location's extra parameter as an int, or defaultValue when it is not set.
		/// </summary>
		public static int GetIntParam(this CrossPromotionLocationInfo info, string param, int defaultValue)
		{
			if (info.extraParams == null || info.extraParams[param] == null)
			{
				return defaultValue;
			}
			return Convert.ToInt32(info.extraParams[param], CultureInfo.InvariantCulture);
		}
	}
}
