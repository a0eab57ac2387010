/*
 * Declares four update check modes; Silent is the implicit default value 0.
 */
namespace NntpApp.nntp.update
{
	public enum UpdateCheckMode
	{
		Silent, UserRequest, UpdateTest, Forced
	}

}
