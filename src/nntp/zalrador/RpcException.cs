using System;
using NntpApp.util;

namespace NntpApp.nntp.zalrador
{
	/// <summary>
	/// Error from a remote call. ErrorCode holds one of the Err constants, numbered 1 to 12.
	/// </summary>
	public class RpcException : Exception
	{
        // general failure
        public const int ErrGeneral = 1;

        // login failed
        public const int ErrLoginFailed = 2;

		// file not found
		public const int ErrFileNotFound = 3;
		
		// a new version is required
		public const int ErrUpdateRequired = 4;

		// no permission for requested action
        public const int ErrNoPermission = 5;

		// thread not found
		public const int ErrThreadNotFound = 6;

		// group not found
		public const int ErrGroupNotFound = 7;

		// chat nick already used
		public const int ErrChatNickAlreadyUsed = 8;

        // chat nick not set
        public const int ErrChatNickNotSet = 9;

        // chat locked by moderator
        public const int ErrChatLocked = 10;

        // account temporarily locked (server maintenance)
        public const int ErrMaintenance = 11;

        // trial has expired
        public const int ErrTrial = 12;


        /// <summary>
        /// Set only by the constructor. The message text lives separately in Exception.Message.
        /// </summary>
        public int ErrorCode;


		public RpcException(string msg, int errorCode) : base(msg)
		{
            ErrorCode = errorCode;
		}
	}
}
