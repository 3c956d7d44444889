/*
 * A four-part version number. It prints as "v1.2.3", adding ".Extra" only when Extra is non-zero,
 * and parses the same form back.
 */
using System;

namespace Fenledex.ImageTools
{
    public struct Version
    {
        public uint Major;
        public uint Minor;
        public uint Build;
		public uint Extra;

		public Version(uint sMajor,uint sMinor,uint sBuild)
        {
            Major = sMajor;
            Minor = sMinor;
            Build = sBuild;
			Extra = 0;

        }

		public override string ToString()
		{
			string result = String.Format("v{0}.{1}.{2}", Major, Minor, Build);
			if (Extra != 0) result += "." + Extra.ToString();
			return result;
		}
		/// <summary>
		/// The leading 'v' is optional, and missing parts stay 0, so "v2.5" gives Major 2 and Minor
		/// 5. Parts past the fourth are ignored. An empty string or a non-numeric part throws.
		/// </summary>
		public static Version FromString(string str)
		{
			Version result = new Version();

			if (str[0] == 'v') str = str.Substring(1);

			string[] verParts = str.Split('.');
			if (verParts.Length > 0)
			{

				result.Major = UInt32.Parse(verParts[0]);
				if (verParts.Length > 1)
				{

					result.Minor = UInt32.Parse(verParts[1]);
					if (verParts.Length > 2)
					{

						result.Build = UInt32.Parse(verParts[2]);

						if (verParts.Length > 3)
						{
							result.Extra = UInt32.Parse(verParts[3]);
						}

					}

				}

			}
			return result;
		}


    }
}
