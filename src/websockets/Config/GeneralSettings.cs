/*
 * Declares an empty class in the Config namespace; it holds no settings.
 */
namespace websockets.Config
{
    public class GeneralSettings
    {
    }
}
