/*
 * Declares what a calculation backend must supply: processing a source buffer into a destination
 * with a factor, arithmetic on ushort rows, and a name.
 */
namespace NntpApp.par
{
    public abstract class Par2Calc
    {
        public abstract void Process(byte[] source, byte[] dest, int factor, int length);
        public abstract void SubtractMultipleFromRow(ushort[] srcRow, ushort[] dstRow, int width, int value);
        public abstract void DivideRowBy(ushort[] row, int width, int value);

        public abstract string Name { get; }
    }
}
