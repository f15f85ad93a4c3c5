/*
 * Resolves the label that marks the user's own messages in a message exchange.
 */
namespace NorbeRio.Locales.Andere
{
    public class MessageExchange
    {
        public string GetTextFromMySelf()
        {
            return Strings.Locate("Andere.MessageExchange.Ich");
        }
    }
}
