/*
 * Declares FAZip, a class whose only member is an empty public parameterless constructor.
 */
namespace MireTra.Agnostic.File
{
    public class FAZip
    {
        public FAZip()
        {
        }
    }
}
