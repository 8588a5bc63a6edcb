namespace MireTra.Native.Inheretance
{
    /// <summary>
    /// This class allows a thread to avoid locking if it's being called too much etc...
    /// </summary>
    public class FAImpatience
    {
        /// <summary>
        /// Counts how often a caller has grown impatient; only calmDown sets it back to zero.
        /// </summary>
        private
            int
            iImpatience = 0;

        public void
            growImpatient()
        {
            iImpatience++;
        }

        public int
            getImpatience()
        {
            return iImpatience;
        }

        public void
            calmDown()
        {
            iImpatience = 0;
        }
    }
}
