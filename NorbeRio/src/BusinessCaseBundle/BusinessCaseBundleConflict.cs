/*
 * Pairs a bundle conflict's type with a message describing it.
 */
namespace NorbeRio.BusinessCaseBundle
{
    public class BusinessCaseBundleConflict
    {
        public BusinessCaseBundleConflictType Type { get; set; }

        public string Message { get; set; }
    }
}
