/*
 * Empty internal class with only a parameterless constructor and no state.
 */
namespace Template2010CS
{
    internal class IComparer
    {
        public IComparer()
        {
            
        }
    }
}
