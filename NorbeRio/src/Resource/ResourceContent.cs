/*
 * Describes a resource of a given type as a file, a URL, a mail address or a phone number.
 */
namespace NorbeRio.Resource
{
    public class ResourceContent
    {
        public ResourceType Type { get; set; }
        public FileContent? File { get; set; }
        public string? Url { get; set; }
        public string? Mail { get; set; }
        public string? Tel { get; set; }
    }

}
