/*
 * Declares a void callback receiving an AccountStatusEnum, a long byte count and a rename flag.
 */
namespace NntpApp.nntp
{
	public delegate void AccountStatusChangedHandler(zalrador.AccountStatusEnum status, long bytesLeft, bool canRename);
}
