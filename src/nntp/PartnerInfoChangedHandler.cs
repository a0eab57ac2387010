/*
 * Declares a parameterless, void callback type for partner info changes.
 */
namespace NntpApp.nntp
{
	public delegate void PartnerInfoChangedHandler();
}
