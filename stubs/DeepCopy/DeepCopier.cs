// Stand-in for the DeepCopy package's DeepCopier.Copy; the deep copy is made by DeepCloner.
using Force.DeepCloner;

namespace DeepCopy
{
    public static class DeepCopier
    {
        public static T Copy<T>(T source) => source.DeepClone();
    }
}
