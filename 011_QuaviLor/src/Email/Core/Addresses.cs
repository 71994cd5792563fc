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
				string tmp;
				if (SplitPos==-1) tmp=FullAddress;
				else 
				{
					try
					{
						// SplitPos-1 drops the character before '<', expected to be a space, and
						// quotes are stripped; when '<' is the first character this would throw,
						// and the fallback returns the input.
						tmp=FullAddress.Substring(0,SplitPos-1).Replace("\"","");
					}
					catch (ArgumentOutOfRangeException)
					{
						tmp=FullAddress;
					}
				}
				return tmp;
			}
		}

		public static string GetEmailAddress(string FullAddress)
		{
			int SplitPos1=FullAddress.IndexOf('<');
			int SplitPos2=FullAddress.IndexOf('>');
			string tmp;
			// With only '>' present the text before it minus one character is kept, and '>' at
			// position 0 throws.
			if ((SplitPos1==-1&SplitPos2==-1)) tmp=FullAddress;
			else if (SplitPos1==-1) tmp=FullAddress.Substring(0,SplitPos2-1);
			else if (SplitPos2==-1) tmp=FullAddress.Substring(SplitPos1+1,FullAddress.Length-(SplitPos1+1));
			else tmp=FullAddress.Substring(SplitPos1+1,SplitPos2-SplitPos1-1);
			return tmp;
		}

	}
}
