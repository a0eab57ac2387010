/*
 * Declares a parameterless, void callback type for group category changes.
 */
namespace NntpApp.nntp
{
	public delegate void GroupCategoriesChangedHandler();
}
