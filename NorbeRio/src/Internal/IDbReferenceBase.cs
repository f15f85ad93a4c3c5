/*
 * Declares a database field name paired with a readable and writable value.
 */
namespace NorbeRio.Internal
{
    interface IDbReferenceBase
    {
        string DbFieldName { get; }

        object Value { get; set; }
    }
}
