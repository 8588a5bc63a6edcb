/*
 * Batch escrow that also carries an IPO index, which both constructors set after the base has read
 * the header or first orphan.
 */
using MireTra.Native.Files;

namespace MireTra.Native.Files
{
    public class FABatchEscrowInterIPO : FABatchEscrow
    {
        private int ipoIndex = -1;
        public FABatchEscrowInterIPO(FABatchFile b, int index) : base(b)
        {
            setIPOIndex(index);
        }

        public FABatchEscrowInterIPO(FAFileType fOrphan, int index) : base(fOrphan)
        {
            setIPOIndex(index);
        }

        public int getIPOIndex()
        {
            return ipoIndex;
        }

        public void setIPOIndex(int i)
        {
            ipoIndex = i;
        }
    }
}
