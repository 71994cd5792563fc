using System;

namespace QuaviLor.Email.Core
{
	public class Addresses
	{
		public static string GetContactName(string FullAddress)
		{
			int SplitPos=FullAddress.IndexOf('<');
			string strCompact=FullAddress.Replace(" ","").Replace("\t","");
			// An address that starts with '<' after blanks has no name, so the address with its
			// brackets removed is returned instead.
			if (strCompact.Length>0 && strCompact[0]=='<')
			{
				return FullAddress.Replace("<","").Replace(">","");
			}
			else
			{
				string strName;
				if (SplitPos==-1) strName=FullAddress;
				else 
				{
					try
					{
						// The text before '<' without its trailing blanks, with quotes stripped
						// ('<' as the first character is handled above).
						strName=FullAddress.Substring(0,SplitPos).TrimEnd().Replace("\"","");
					}
					catch (ArgumentOutOfRangeException)
					{
						strName=FullAddress;
					}
				}
				return strName;
			}
		}

		public static string GetEmailAddress(string FullAddress)
		{
			int SplitPos1=FullAddress.IndexOf('<');
			int SplitPos2=FullAddress.IndexOf('>');
			string strAddress;
			// With only '>' present the text before it is kept.
			if ((SplitPos1==-1&SplitPos2==-1)) strAddress=FullAddress;
			else if (SplitPos1==-1) strAddress=FullAddress.Substring(0,SplitPos2);
			else if (SplitPos2==-1) strAddress=FullAddress.Substring(SplitPos1+1,FullAddress.Length-(SplitPos1+1));
			else strAddress=FullAddress.Substring(SplitPos1+1,SplitPos2-SplitPos1-1);
			return strAddress;
		}

	}
}
