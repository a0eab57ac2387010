/*
 * Declares eight download states, Initial through Finished, plus Error, with implicit values 0 to
 * 7.
 */
namespace NntpApp.nntp.autodl
{
	public enum DownloadState
	{
		Initial,
		Scan,
		Search,
		Download,
		Repair,
		PostProcess,
		Finished,
		Error
	};
}
