/*
 * Defines exceptions for failed file renames, reads and writes; each passes the file path to the
 * base exception as its message and also keeps it in a public File field.
 */
namespace NntpApp.par
{
	/// <summary>
	/// Errors.
	/// </summary>
	public class Errors
	{
		/// <summary>
		/// The private constructor keeps the outer class from being created outside itself.
		/// </summary>
		private Errors()
		{
		}

		public class RenameFileException : System.Exception
		{
			public string File;

			public RenameFileException(string file) : base(file)
			{
				File = file;
			}

			/// <summary>
			/// Keeps the underlying failure as the inner exception.
			/// </summary>
			public RenameFileException(string file, System.Exception e) : base(file, e)
			{
				File = file;
			}
		}

		public class ReadFileException : System.Exception
		{
			public string File;

			public ReadFileException(string file, System.Exception e) : base(file, e)
			{
				File = file;
			}
		}

		public class WriteFileException : System.Exception
		{
			public string File;

			public WriteFileException(string file, System.Exception e) : base(file, e)
			{
				File = file;
			}
		}
	}
}
