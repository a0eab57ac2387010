using NntpApp.nntp;
using NntpApp.nntp.verify;
using NntpApp.nntp.rar;
using NntpApp.nntp.rar.cmdline;

namespace NntpApp.par
{
	/// <summary>
	/// Where a file of a repair set currently stands on disk.
	/// </summary>
	public enum FileStatus
	{
		Unknown, // this value has not yet been updated
		Missing, // file is completely missing from parent directory
		Incomplete, // file is currently in incomplete directory
		Renamed, // file has been renamed
		Complete, // file has been completed
		Found // file has already been completed in a subgroup
	}

	/// <summary>
	/// Outcome of analysing a repair set, ordered roughly from least known to done.
	/// </summary>
	public enum RepairStatus
	{
        NeedMoreInfo, // need more PARs to determine whether repair can work
        NeedMorePars, // need more PARs to be sure repair can work
        NoRepairNeeded, // no repairing is needed
        CanRepair, // repairing is possible - no other changes
        CanRename, // renaming is possible - no other changes
        CanRejoin, // rejoining rar/001 to missing files is possible
        Repaired // file(s) already repaired
	}

}
