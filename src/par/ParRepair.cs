/*
 * Declares what a repair implementation provides: scans at several depths, a repair that returns a
 * RepairStatus, stopping, and the list of files it uses.
 */
using System.Collections.Generic;

namespace NntpApp.par
{
    abstract public class ParRepair
    {
        abstract public void InitialScan();
        abstract public void QuickScan();
        abstract public void ScanNewFiles(List<string> files, bool alwaysCheckPar);
        abstract public void ScanFolder();
        abstract public RepairStatus Repair();
        abstract public void Stop();
        
        abstract public List<string> GetUsedFiles();
    }
}
