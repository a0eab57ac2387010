/*
 * Wraps a stream so that Close only flushes and skips the base Close, leaving the wrapped stream
 * open.
 */
using System.IO;
using Microsoft.Win32;
using NntpApp.forms;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace NntpApp.util
{
	public class NoCloseStream : AdapterStream
	{
		public NoCloseStream(Stream stream) : base(stream)
		{
		}

		public override void Close()
		{
			Flush();
		}
	}
}
