/*
 * Holds a four-part version number and converts it to and from text such as v1.2.3 or v1.2.3.4.
 */
namespace Fenledex.DefendersOfTheForest
{
	public struct Version
	{
		public uint Major;
		public uint Minor;
		public uint Build;
		public uint Extra;
		
		public Version(uint sMajor, uint sMinor, uint sBuild)
		{
			Major = sMajor;
			Minor = sMinor;
			Build = sBuild;
			Extra = 0;
		}
		
		public override string ToString()
		{
			// Extra is printed only when non-zero, so 1.2.3 with Extra 0 prints as v1.2.3.
			string result = string.Format("v{0}.{1}.{2}", Major, Minor, Build);
			
			if(Extra != 0)
			{
				result = result + "." + Extra.ToString();
			}
			
			return result;
		}
		
		public static Version FromString(string str)
		{
			Version version = new Version();
			
			// strip the leading 'v'
			if(str[0] == 'v')
			{
				str = str.Substring(1);
			}
			
			// Parts that are missing stay zero: "v2.5" gives Major 2, Minor 5, Build 0 and Extra
			// 0.
			string[] parts = str.Split('.');
			
			if(parts.Length > 0)
			{
				version.Major = uint.Parse(parts[0]);
				if(parts.Length > 1)
				{
					version.Minor = uint.Parse(parts[1]);
					if(parts.Length > 2)
					{
						version.Build = uint.Parse(parts[2]);
						if(parts.Length > 3)
						{
							version.Extra = uint.Parse(parts[3]);
						}
					}
				}
			}
			
			return version;
		}
	}
}
