/*
 * Declares four shutdown modes; with implicit numbering, Shutdown is the default value 0.
 */
namespace NntpApp.nntp
{
	public enum ShutdownMode
	{
		Shutdown,
		Hibernate,
		Standby,
		Exit
	}
}
