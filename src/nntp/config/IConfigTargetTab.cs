/*
 * Declares an interface whose single method returns the tab's ConfigTarget.
 */
namespace NntpApp.nntp.config
{
	public interface IConfigTargetTab
	{
		ConfigTarget GetConfigTarget();
	}
}
