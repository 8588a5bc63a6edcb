using MireTra.Native.Tasks;

namespace MireTra.Native.Net
{
    /// <summary>
    /// The remote service of the MireTra family, the base of each product's remote service.
    /// </summary>
    public class FARemoteService_MireTra : FARemoteService
    {
        public FARemoteService_MireTra(FATaskHandler tHandler, int familyPort)
            : base(tHandler, familyPort)
        {
        }
    }
}
