using System;
using System.Text;
using System.Windows.Forms;

namespace NntpApp.nntp.zalrador
{
	/// <summary>
	/// Displays the NFO file in a thread
	/// </summary>
	public class ZalraDorNfo
	{
		private static NntpApp.util.XResource resources = new NntpApp.util.XResource("Nfo");
		
		private ZalraDorNfo()
		{
		}
		
		public delegate void ShowThreadNfoDlg(Control panel, Filegroup thread);
		
		/// <summary>
		/// Show the NFO File in the given thread
		/// </summary>
		/// <remarks>Non-blocking</remarks>
		public static void ShowThreadNfo(Control panel, Filegroup thread)
		{
			if( thread == null ) return;
			(new ShowThreadNfoDlg(_ShowThreadNfo)).BeginInvoke(panel, thread, null, null);
		}
		
		/// <summary>
		/// Helper-Method
		/// </summary>
		private static void _ShowThreadNfo(Control panel, Filegroup thread)
		{
			// A message ID that does not parse as a number becomes 0 and counts as having no NFO,
			// so nothing is shown and the busy state is never set.
			long mid = NntpApp.util.StringUtil.ToLong(thread.MessageID, 0L);
			if( mid == 0 )
				return;
			
			NntpApp.util.WinUtil.SetBusy(panel, true);
			try {
				using( RpcClient rpc = new RpcClient(RpcClient.ServerType.EditAnonymous) ) {
					byte[] data = rpc.GetNfoFile(mid);
					if( data != null ) {
						// The window is built on the main form's thread, not on this worker
						// thread.
						forms.ZalraDor.Instance.BeginInvoke(new ShowThreadNfoOpenDlg(_ShowThreadNfoOpen), 
						                                    thread.Title, data);
					}
				}
			}
			catch(Exception ex) {
				NntpApp.util.ThreadUtil.RunInMainThreadWait(panel, delegate() {
					MessageBox.Show(panel, resources.GetString("error")+" "+ex.Message, resources.GetString("error_title"));
				});
			}
			finally {
				NntpApp.util.WinUtil.SetBusy(panel, false);
			}
		}
		
		private delegate void ShowThreadNfoOpenDlg(string title, byte[] data);
		
		private static void _ShowThreadNfoOpen(string title, byte[] data)
		{
			string content = ConvertNfoToString(data);
			// Right-Trim
			content = RightTrim(content);
			// Show the NFO:
			forms.ThreadNfoForm wnd = new forms.ThreadNfoForm(title, content);
			wnd.Show();
		}
		
		private delegate void OpenNfoFileDlg(string path);

		/// <summary>
		/// Opens the given .NFO file
		/// </summary>
		/// <remarks>Non-blocking</remarks>
		public static void OpenNfoFile(string path)
		{
			// Always queued to the main form's thread. Read or decode errors are only logged and
			// no window appears.
			forms.ZalraDor.Instance.BeginInvoke(new OpenNfoFileDlg(_OpenNfoFile), path);
		}
		
		/// <summary>
		/// Helper-Method
		/// </summary>
		private static void _OpenNfoFile(string path)
		{
			try {
				// Read File:
				byte[] data = NntpApp.util.FileUtil.GetFileAsByteArray(path);
				string content = ConvertNfoToString(data);
				// Right-Trim
				content = RightTrim(content);
				// Show the NFO:
				string title = NntpApp.util.FileNameUtil.GetFilenameWithoutFolder(path);
				forms.ThreadNfoForm wnd = new forms.ThreadNfoForm(title, content);
				wnd.Show();
			}
			catch(Exception ex) {
				AppLog.Log(ex);
			}
		}
		
		/// <summary>
		/// Returns true if the filename is a NFO file
		/// </summary>
		public static bool IsNfoFile(string path)
		{
			path = path.ToLower();
			return path.EndsWith(".nfo") || path.EndsWith(".nfo.txt") || path.EndsWith(".diz");
		}
		
		/// <summary>
		/// Converts the byte-array to a string in which all
		/// characters are translated by their correct code-page
		/// </summary>
		public static string ConvertNfoToString(byte[] data)
		{
			StringBuilder sb = new StringBuilder();
			Encoding enc = Encoding.GetEncoding("ISO-8859-1");
			
			// Bytes at or below space are passed through or translated one by one. The bytes
			// between them form a word, and each word picks its own code page.
			for(int i=0; i < data.Length; ++i) {
				char c = (char) data[i];
				if( c =='\n' ){
					// Replace \n with \r\n
					sb.Append("\r\n");
				}
				else if( c=='\r' ){
					// Filter out '\r'
				}
				else if( c <= ' ' ) {
					sb.Append(c);
				}
				else{
					// Search end of the string
					int j=i;
					for(; j < data.Length; ++j) {
					 	if( data[j] <= ' ' )
					 		break;
					}
					// Determine the Code-Page:
					if( IsUpperAscii(data, i, j) ) {
						sb.Append( util.CodePage437.Instance.GetString(data, i, j-i) );
					}
					else{
						sb.Append( enc.GetString(data, i, j-i) );
					}
					// Setting i to j-1 makes the loop's ++i land on the byte that ended the run,
					// so that whitespace byte still goes through the branches above.
					i = j-1;
				}
			}
			return sb.ToString();
		}
		
		/// <summary>
		/// Returns true if the array between the given indices
		/// contains more upper-ascii (>127) or non-alphanumeric characters
		/// than alphanumeric lower ascii characters
		/// </summary>
		private static bool IsUpperAscii(byte[] data, int start, int end)
		{
			int asciiLower = 0, asciiUpper = 0;
			for(int i=start; i < end; ++i) {
				char c = (char) data[i];
				// A byte below 128 counts as lower only if it is an ASCII letter or digit. Ties go
				// to ISO-8859-1: "a-b" gives 2 lower and 1 upper, so the result is false.
				if( c >= 128 || !char.IsLetterOrDigit(c) ) {
					++asciiUpper;
				}
				else{
					 ++asciiLower;
				}
			}
			
			return asciiUpper > asciiLower;
		}
		
		/// <summary>
		/// Removes whitespaces at the end of every line
		/// </summary>
		public static string RightTrim(string str)
		{
			StringBuilder builder = new StringBuilder();
			
			char[] kill = new char[] { ' ', '\t', '\r', '\n' };
			foreach(string line in util.StringUtil.SplitLines(str)) {
				// Every line gets \r\n, including the last, so the result always ends with a line
				// break.
				builder.Append(line.TrimEnd(kill));  builder.Append("\r\n");
			}
			return builder.ToString();
		}
	}
}
