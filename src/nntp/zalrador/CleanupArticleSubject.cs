/*
 * Normalizes an article subject by removing each case-sensitive "yEnc" token and a final
 * parenthesized marker for part one, then collapsing runs of whitespace and control characters
 * into single spaces. Filter scans the subject once, and IsYEnc and IsSegmentNum return where each
 * marker ends so the loop can jump past it.
 */
using System;
using System.Text;

namespace NntpApp.nntp.zalrador
{
	public class CleanupArticleSubject
	{
		private CleanupArticleSubject() {}
		
		/// <summary>
		/// Example: "  abc yEnc (1/12)" gives "abc ". Leading blanks are dropped, but one trailing
		/// space may remain.
		/// </summary>
		public static string Filter( string subject )
		{
			StringBuilder sb = new StringBuilder();
			int len = subject.Length;
			bool justAppendedChar = false;
			int pos_lastOpenPar = subject.LastIndexOf('(');
			
			for( int i = 0; i < len; i++ )
			{
				char c = subject[i];
				
				if( c == 'y' )
				{
					int j = IsYEnc(subject, i);
					if( j != -1 )
					{
						c = ' ';
						i = j;
					}
				}
				if( c == '(' && i == pos_lastOpenPar )
				{
					int j = IsSegmentNum(subject, i);
					if( j != -1 )
					{
						c = ' ';
						i = j;
					}
				}
				
				if( c <= 32 )
				{
					if( ! justAppendedChar )
						continue;
					
					c = ' ';
					justAppendedChar = false;
				}
				else
					justAppendedChar = true;
				
				sb.Append(c);
			}
			
			return sb.ToString();
		}
		
		private static int IsYEnc( string str, int idx )
		{
			if( idx + 3 >= str.Length )
				return -1;
			
			if( str[idx+1] != 'E' || str[idx+2] != 'n' || str[idx+3] != 'c' )
				return -1;
			
			return idx + 3;
		}
		
		/// <summary>
		/// Accepts only "(", optional zeros, "1/", one or more digits and ")", such as "(001/25)".
		/// Returns the index of ")", or -1 if the text does not match.
		/// </summary>
		private static int IsSegmentNum( string str, int idx )
		{
			char state = 'a';
			
			for( int i = idx + 1; i < str.Length; i++ )
			{
				char c = str[i];
				
				if( state == 'a' )
				{
					if( c != '0' )
					{
						if( c != '1' )
							break;
						state = 'b';
					}
				}
				else if( state == 'b' )
				{
					if( c != '/' )
						break;
					state = 'c';
				}
				else if( state == 'c' )
				{
					if( ! char.IsDigit(c) )
						break;
					state = 'd';
				}
				else if( state == 'd' )
				{
					if( ! char.IsDigit(c) )
						if( c == ')' )
							return i;
						else
							break;
				}
				else
					break;
			}
			
			return -1;
		}
	}
}
