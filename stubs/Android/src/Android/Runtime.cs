// Stand-in for Android.Runtime.ResourceIdManager (Mono.Android), which the generated Resource
// classes call from their static constructors. Here the ids in Resource.cs are final, so there
// is nothing to update.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static bool IdsUpdated { get; private set; }

        public static void UpdateIdValues()
        {
            IdsUpdated = true;
        }
    }
}
