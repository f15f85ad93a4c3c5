namespace NorbeRio.Resource
{
    /// <summary>
    /// How a resource is opened or linked.
    /// </summary>
    public enum ResourceType
    {
        File = 0,
        Url = 1,
        Mail = 2,
        Tel = 3
    }
}
